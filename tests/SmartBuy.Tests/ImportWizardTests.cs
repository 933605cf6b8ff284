/*
 * Drives ImportWizardForm through its dialogs against seeded data. The constructor stores three
 * profiles, one of them inactive, all aimed at FC series 2, and inserts three purchase lines in
 * document X 1/1. Two lines belong to supplier 1 and one to supplier 2, and that one has no
 * quantity, price or warehouse. Choose stands in for a user's pick in a combo box. WithDialogs
 * runs the wizard and hands each form it opens to the callback, which acts on the form's controls
 * or answers the form.
 */
using S50cSys22;
using SmartBuy.Models;
using SmartBuy.Providers;
using SmartBuy.Sage50c.Forms.Wizard.Import;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    public class ImportWizardTests
    {
        public ImportWizardTests()
        {
            Reset();
            var container = new ProfileContainer();
            foreach (var (name, active) in new[] { ("Compras", true), ("Outro", true), ("Inativo", false) })
                container.Profiles.Add(new Default { ProfileName = name, Active = active, QuerySQL = App.QuerySQLDefault, MappingFields = App.MappingFields, DocumentType = 0, TransDoc = "FC", TransSerial = "2", SalesmanID = 1, PaymentID = 2 });
            SmartApp.Settings.SetLocalSetttings(App._AppTitleIDDocAssistant, container, new ProviderSettingsConverter());
            // The second line, party 2 and A2, has NULL quantity, price and warehouse, so it tests
            // the wizard's defaults. The third line has the same item for party 1.
            Query("INSERT INTO BuyTransactionDetails (TransDocument, TransSerial, TransDocNumber, LineItemID, PartyID, ItemID, Description, Quantity, UnitPrice, DiscountValue, WarehouseID) VALUES " +
                  "('X', '1', 1, 1, 1, 'A1', 'Artigo 1', 3, 12.5, 0, 2), ('X', '1', 1, 2, 2, 'A2', 'Artigo 2', NULL, NULL, 0, NULL), ('X', '1', 1, 3, 1, 'A2', 'Artigo 2', 1, 20, 0, 1)");
        }

        static void Choose(ComboBox combo, string text)
        {
            // Setting SelectedItem from code does not raise SelectionChangeCommitted in WinForms,
            // so the handler is invoked directly to make the wizard load the chosen profile.
            combo.SelectedItem = text;
            Raise(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        [Fact]
        public void The_wizard_creates_one_purchase_document_per_supplier_from_the_ticked_rows()
        {
            string[] profiles = null;
            DataRow defaulted = null;
            string result = null;
            WithDialogs(() => new ImportWizardForm(SmartApp, new App(SmartApp)).ShowDialog(), form =>
            {
                var wizard = (ImportWizardForm)form;
                var cbProfile = Find<ComboBox>(wizard, "cbProfile");
                // Only the two active profiles are offered. Inactive is left out.
                profiles = cbProfile.Items.Cast<string>().ToArray();
                Choose(cbProfile, "Compras");
                var rows = Find<DataGridView>(Find<ImportWizardFormPanel1>(wizard, "importWizardFormPanel1"), "dataGridView1").Rows;
                // Grid row 1 is the party 2 line whose values were NULL. After loading it reads
                // quantity 1, price 20 and warehouse 1.
                defaulted = ((DataRowView)rows[1].DataBoundItem).Row;
                // Unticking row 2, party 1's A2 line, leaves one ticked line per supplier.
                rows[2].Cells["SelectRow"].Value = false;
                Find<Button>(wizard, "bNext").PerformClick();
                result = wizard.CreateDocuments(null);
                wizard.Close();
            });

            Assert.Equal(new[] { "Compras", "Outro" }, profiles);
            Assert.Equal((1d, 20d, 1d), (Convert.ToDouble(defaulted["Quantity"]), Convert.ToDouble(defaulted["UnitPrice"]), Convert.ToDouble(defaulted["WarehouseID"])));
            // The two ticked suppliers give two documents, FC 2/1 for party 1 and FC 2/2 for party
            // 2, listed one per line.
            Assert.Equal("FC 2/1" + Environment.NewLine + "FC 2/2", result);
            var created = Query("SELECT b.PartyID, d.ItemID, d.Quantity, d.UnitPrice FROM BuyTransaction b JOIN BuyTransactionDetails d ON d.TransDocument = b.TransDocument AND d.TransSerial = b.TransSerial AND d.TransDocNumber = b.TransDocNumber WHERE b.TransDocument = 'FC' ORDER BY b.TransDocNumber, d.LineItemID");
            // The expected "12,5" depends on a culture that uses a comma as the decimal separator.
            Assert.Equal(new[] { "1/A1/3/12,5", "2/A2/1/20" }, created.Rows.Cast<DataRow>().Select(r => $"{r[0]}/{r[1]}/{r[2]}/{r[3]}"));
        }
    

        [Fact]
        public void Rows_are_added_from_the_item_search_and_the_selected_row_is_deleted_after_asking_also_when_sorted()
        {
            DataTable rows = null, ticked = null;
            var nextEnabled = false;
            // The callback is entered for every form shown: the wizard itself, the "Artigos" item
            // search opened by BAdd, and the confirmation message box opened by BDelete.
            WithDialogs(() => new ImportWizardForm(SmartApp, new App(SmartApp)).ShowDialog(), form =>
            {
                if (form is ImportWizardForm wizard)
                {
                    Choose(Find<ComboBox>(wizard, "cbProfile"), "Outro");
                    var grid = Find<DataGridView>(Find<ImportWizardFormPanel1>(wizard, "importWizardFormPanel1"), "dataGridView1");
                    Find<Button>(wizard, "BAdd").PerformClick();
                    // The panel's table is captured right after the add, when it holds the three
                    // seeded lines and SEGURO.
                    ticked = Find<ImportWizardFormPanel1>(wizard, "importWizardFormPanel1").DataTable;
                    // Sorting by quantity changes the grid's display order, so the A1 row is found
                    // by its cell value, not by its index, before it is deleted.
                    grid.Sort(grid.Columns["Quantity"], System.ComponentModel.ListSortDirection.Ascending);
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().Single(r => Equals("A1", r.Cells["ItemID"].Value)).Selected = true;
                    Find<Button>(wizard, "BDelete").PerformClick();
                    nextEnabled = Find<Button>(wizard, "bNext").Enabled;
                    rows = ((DataTable)grid.DataSource).Copy();
                    wizard.Close();
                }
                else if (form.Text == "Artigos")
                {
                    var items = form.Controls.OfType<DataGridView>().Single();
                    // Picks SEGURO in the search grid and accepts, which adds it to the wizard as
                    // a new row.
                    items.CurrentCell = items.Rows.Cast<DataGridViewRow>().Single(r => Equals("SEGURO", r.Cells["ItemID"].Value)).Cells[0];
                    form.AcceptButton.PerformClick();
                }
                else if (form.GetType().Name == "MessageBoxForm") form.DialogResult = DialogResult.Yes;
            });

            Assert.Equal(new[] { "A1", "A2", "A2", "SEGURO" }, ticked.Rows.Cast<DataRow>().Select(r => r["ItemID"]));
            // The copied table keeps its own order, not the sorted order. Only A1 is gone, the
            // defaulted A2 line reads 1 and 20, and SEGURO was added with quantity 1, price 0 and
            // the description Seguro.
            Assert.Equal(new[] { "A2/1/20", "A2/1/20", "SEGURO/1/0" }, rows.Rows.Cast<DataRow>().Select(r => $"{r["ItemID"]}/{r["Quantity"]}/{r["UnitPrice"]}"));
            Assert.Equal("Seguro", rows.Rows[2]["Description"]);
            Assert.True(nextEnabled);
        }
    }
}
