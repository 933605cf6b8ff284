/*
 * Drives the purchase screen's handler through the host's header and detail events against the
 * test database, and checks the shares it computes, stores and posts. The constructor resets the
 * data, adds three rules through ExtensibilityHelperTests.AddRule, wires a new handler to Header
 * and detail, and gives Header to Manager, so the handler and Manager share one set of header
 * events. Open must run before lines are added, because it hands Manager to the handler on
 * OnInitialize. AddLine then raises the detail validation as line entry does. Results are read
 * back with SQL from the share table, the purchase and the cost document.
 */
using S50cBL22;
using S50cBO22;
using SmartBuy.Localization;
using SmartBuy.Models;
using SmartBuy.Sage50c.Forms;
using SmartBuy.Sage50c.Handlers;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    /// <summary>The purchase screen as the host raises it, behind the licence gate: the test builds the handler.</summary>
    public class PurchaseTests
    {
        internal readonly ExtenderEvents Header = new ExtenderEvents();
        readonly ExtenderEvents detail = new ExtenderEvents();
        internal readonly BSOItemTransaction Manager;
        /// <summary>
        /// The settings match Manager's transaction (document FC, series 1) and keep the cost
        /// window off. Tests that need the window switch it on in this same object, which the
        /// handler was built with.
        /// </summary>
        readonly App app = new App(SmartApp) { Settings = new SettingsModel { TransDocuments = { "FC" }, TransSerial = "1", ShowSharingCostWindow = false } };

        public PurchaseTests()
        {
            // Reset must come before AddRule, since it empties the rule tables. The expected
            // figures in the tests below work out as a fixed 5 per unit and 10 percent of the line
            // total for A1, and a fixed 7 per unit for A2.
            Reset();
            ExtensibilityHelperTests.AddRule("A1", 1, 1, 5, null);
            ExtensibilityHelperTests.AddRule("A1", 1, 2, null, 10);
            ExtensibilityHelperTests.AddRule("A2", 1, 1, 7, null);
            var handler = new BuyTransactionHandler(SmartApp, app);
            handler.SetHeaderEventsHandler(Header);
            handler.SetDetailEventsHandler(detail);
            // PartyID 1 is the supplier the rules were added for. The fix-menu test sets it to 0
            // to make the menu refuse.
            Manager = new BSOItemTransaction { HeaderEvents = Header, Transaction = new ItemTransaction { TransDocument = "FC", TransSerial = "1", PartyID = 1 } };
        }

        /// <summary>
        /// Returns the OnInitialize result, whose ResultData carries the screen's menu items.
        /// OnLoad is raised only when load is set, for a document that is already saved.
        /// </summary>
        internal ExtendedEventResult Open(bool load = false)
        {
            var result = Header.Raise("OnInitialize", new ExtendedPropertyList { ["TransactionManager"] = Manager });
            Header.Raise("OnNew");
            if (load) Header.Raise("OnLoad", Manager.Transaction);
            return result;
        }

        internal void AddLine(string itemID, double quantity, double price)
        {
            // LineItemID follows the current count, so lines added only through this helper are
            // numbered 1, 2, 3. TotalAmount is set by hand as quantity × price, for example 2 × 50
            // = 100.
            var line = new ItemTransactionDetailClass { ItemID = itemID, Quantity = quantity, UnitPrice = price, LineItemID = Manager.Transaction.Details.Count + 1, TotalAmount = quantity * price };
            Manager.Transaction.Details.Add(line);
            // Raising the detail validation with the line as Data is what gives a line its shares
            // at entry. Lines added straight to Details skip this step.
            detail.Raise("OnValidating", new ExtendedPropertyList { ["Data"] = line });
        }

        /// <summary>
        /// Ordered by line and cost type, so the assertions can compare rows in a fixed sequence.
        /// </summary>
        static DataTable Shares() => Query("SELECT ItemID, LineItemID, SharingCostTypeID, SharingCostFinal, TransDocumentSharingCost FROM UX_SD_Buy_SharingCost_BuyTransaction ORDER BY LineItemID, SharingCostTypeID");

        [Fact]
        public void A_new_purchase_gets_its_shares_on_line_entry_and_saves_them_with_a_linked_cost_document()
        {
            var menu = (ExtenderMenuItems)Open().ResultData;
            AddLine("A1", 2, 50);
            AddLine("A2", 1, 200);

            // Expected shares: A1 at 2 × 50 gives 5 × 2 = 10 and 10 % of 100 = 10, and A2 at 1 ×
            // 200 gives 7. The purchase's other-cost total is then 27, its stock lines carry 20
            // and 7, and the RCSD cost document totals 27.
            Assert.True(Manager.TransactionFinishCompleted(true));

            Assert.Equal(new[] { "_menuSharingCosts", "_menuSharingCostsFix", App._FunctionGenerateSharingCostsForMissingItems, App._FunctionImportDocuments }, menu.Select(m => m.Key));
            Assert.Equal(new[] { "A1/1/1/10/RCSD", "A1/1/2/10/RCSD", "A2/2/1/7/RCSD" }, Shares().Rows.Cast<DataRow>().Select(r => $"{r[0]}/{r[1]}/{r[2]}/{Convert.ToDecimal(r[3]):0.##}/{r[4]}"));
            Assert.Equal(27d, Convert.ToDouble(Scalar("SELECT TotalOtherCostAmount FROM BuyTransaction WHERE TransDocument = 'FC'")));
            Assert.Equal(new[] { 20d, 7d }, Query("SELECT TotalOtherCostsAmount FROM StockHistory WHERE TransDocument = 'FC' ORDER BY LineItemID").Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r[0])));
            Assert.Equal(27d, Convert.ToDouble(Scalar("SELECT TotalTransactionAmount FROM BuyTransaction WHERE TransDocument = 'RCSD'")));
        }

        [Fact]
        public void With_the_cost_window_the_line_takes_the_shares_the_user_confirms()
        {
            // The flag is changed on the same app object the handler was built with, after
            // construction.
            app.Settings.ShowSharingCostWindow = true;
            // A dated 2020 rule and a supplier 2 rule are added. Neither appears in the window,
            // which shows only supplier 1's Frete at 10,0000 € and Seguro at 10,00 %.
            ExtensibilityHelperTests.AddRule("A1", 1, 2, null, 20, "2020-01-01", "2020-12-31");
            ExtensibilityHelperTests.AddRule("A1", 2, 1, 9, null);
            Open();
            string[] shown = null;

            // The dialog callback records each grid row as its visible formatted cells joined by
            // |, then confirms with AddSharingCostPrice set and a click on Save.
            var titles = WithDialogs(() => AddLine("A1", 2, 50), form =>
            {
                var tab = (FormItemTab)form;
                shown = Find<DataGridView>(tab, "dtSharingCostItem").Rows.Cast<DataGridViewRow>()
                    .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Where(c => c.Visible).Select(c => c.FormattedValue))).ToArray();
                Assert.False(Find<DateTimePicker>(tab, "dtpDateStart").Visible);
                tab.AddSharingCostPrice = true;
                Find<Button>(tab, "btnSave").PerformClick();
            });
            Manager.TransactionFinishCompleted(true);

            // Only the cost window opened. The stored shares are 10 and 10, that is 5 × 2 for
            // Frete and 10 % of 100 for Seguro.
            Assert.Equal(new[] { Global.LabelSharingCost }, titles);
            Assert.Equal(new[] { "1 Fornecedor 1|Frete|10,0000 €||Delete", "1 Fornecedor 1|Seguro||10,00 %|Delete" }, shown);
            Assert.Equal(new[] { 10m, 10m }, Shares().Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r[3])));
        }

        [Fact]
        public void A_line_that_reaches_the_save_without_shares_gets_them_for_its_quantity()
        {
            Open();
            AddLine("A1", 1, 10);
            // Two lines and two shares: the check before the save takes the lines as complete.
            Manager.Transaction.Details.Add(new ItemTransactionDetailClass { ItemID = "A2", Quantity = 4, UnitPrice = 10, LineItemID = 2, TotalAmount = 40 });

            // Expected: A1 at 1 × 10 gives 5 and 1. A2 reached the save with no shares and gets 7
            // × 4 = 28 for its quantity.
            Assert.True(Manager.TransactionFinishCompleted(true));

            Assert.Equal(new[] { "A1/5", "A1/1", "A2/28" }, Shares().Rows.Cast<DataRow>().Select(r => $"{r[0]}/{Convert.ToDecimal(r[3]):0.##}"));
        }

        [Fact]
        public void A_tax_included_purchase_keeps_its_flag_and_its_cost_document_is_posted_without_tax()
        {
            Open();
            // Set after Open and before the line is added. The save must leave it true on the
            // purchase while the cost document is stored with false.
            Manager.Transaction.TransactionTaxIncluded = true;
            AddLine("A1", 2, 50);

            Assert.True(Manager.TransactionFinishCompleted(true));

            Assert.True(Manager.Transaction.TransactionTaxIncluded);
            Assert.Equal(new[] { "FC/True", "RCSD/False" }, Query("SELECT TransDocument, TransactionTaxIncluded FROM BuyTransaction ORDER BY TransDocument").Rows.Cast<DataRow>().Select(r => $"{r[0]}/{Convert.ToBoolean(r[1])}"));
        }

        [Fact]
        public void A_removed_line_drops_its_shares_and_the_later_lines_move_up()
        {
            Open();
            AddLine("A1", 1, 10);
            AddLine("A2", 1, 10);
            AddLine("A1", 1, 100);

            Manager.RemoveDetail(2);
            Manager.TransactionFinishCompleted(true);

            Assert.Equal(new[] { "A1/1", "A1/1", "A1/2", "A1/2" }, Shares().Rows.Cast<DataRow>().Select(r => $"{r[0]}/{r[1]}"));
        }

        [Fact]
        public void Changing_the_supplier_drops_the_shares()
        {
            // From here on the host's messages are collected in this list instead of being shown.
            var messages = HostMessages();
            Open();
            AddLine("A1", 1, 10);

            // Switching from supplier 1 to supplier 2 raises one information message and leaves no
            // shares to save.
            Manager.ChangeParty(2);
            Manager.TransactionFinishCompleted(true);

            Assert.Equal(new[] { Global.InfoDocumentPartitionCostWillBeRemovedPartyChanged }, messages);
            Assert.Equal(0, Shares().Rows.Count);
        }

        [Fact]
        public void Validating_refuses_freight_with_shares_and_a_second_save_of_a_document_with_stored_shares()
        {
            var messages = HostMessages();
            Open();
            AddLine("A1", 1, 10);
            // A freight amount refuses the save while shares are present. Clearing it lets the
            // save through.
            Manager.Transaction.TotalFreightAmount = 5;
            Assert.False(Manager.TransactionFinishCompleted(true));
            Manager.Transaction.TotalFreightAmount = 0;
            Assert.True(Manager.TransactionFinishCompleted(true));

            // Reopening the stored purchase with OnLoad makes a second save refuse it.
            Open(load: true);
            Assert.False(Manager.TransactionFinishCompleted(true));

            Assert.Equal(new[] { Global.ErrorTotalFreightAmountBiggerThanZero, Global.ErrorCannotChangeSmartBuyDoc }, messages);
        }

        [Fact]
        public void Validating_a_deletion_adds_no_missing_shares()
        {
            Open();
            AddLine("A2", 1, 10);
            Manager.Transaction.Details.Add(new ItemTransactionDetailClass { ItemID = "A1", Quantity = 1, UnitPrice = 10, LineItemID = 2, TotalAmount = 10 });
            app.Settings.ShowSharingCostWindow = true;

            var titles = WithDialogs(() => Assert.True(Header.Raise("OnValidating", new ExtendedPropertyList { ["Data"] = Manager.Transaction, ["ForDeletion"] = true }).Success));

            Assert.Empty(titles);
        }

        [Fact]
        public void A_failing_cost_document_post_removes_the_saved_shares()
        {
            var messages = HostMessages();
            // With the RCSD document type removed, posting the cost document fails. The save is
            // then refused with ErrorGeneric, and the shares already written are removed.
            Query("DELETE FROM Document WHERE TransDocument = 'RCSD'");
            Open();
            AddLine("A1", 1, 10);

            Assert.False(Manager.TransactionFinishCompleted(true));

            Assert.Equal(new[] { Global.ErrorGeneric }, messages);
            Assert.Equal(0, Shares().Rows.Count);
        }
    

        /// <summary>A saved purchase for supplier 1 with no shares, loaded in the screen.</summary>
        void LoadPurchaseWithoutShares()
        {
            // The purchase is saved through the data provider instead of through Manager, so the
            // handler computes no shares for it. Open then loads it as an existing document.
            Manager.Transaction.Details.Add(new ItemTransactionDetailClass { ItemID = "A1", Quantity = 1, UnitPrice = 10 });
            SmartApp.Engine.DSOCache.ItemTransactionProvider.Save(Manager.Transaction, false, false);
            Open(load: true);
        }

        /// <summary>
        /// Message boxes are answered Yes, and any other window with a control box is closed.
        /// Windows without a control box are left alone.
        /// </summary>
        static void AnswerYes(Form form)
        {
            if (form.GetType().Name == "MessageBoxForm") form.DialogResult = DialogResult.Yes;
            else if (form.ControlBox) form.Close();
        }

        [Fact]
        public void The_fix_menu_asks_rebuilds_the_missing_shares_and_then_refuses()
        {
            LoadPurchaseWithoutShares();

            // The first run shows two SmartBuy windows and the second shows one. With PartyID 0
            // and the share table emptied, the third also shows one. In all, the purchase and one
            // cost document are stored.
            var first = WithDialogs(() => Header.Raise("OnMenuItem", "_menuSharingCostsFix"), AnswerYes);
            var second = WithDialogs(() => Header.Raise("OnMenuItem", "_menuSharingCostsFix"), AnswerYes);
            Manager.Transaction.PartyID = 0;
            Query("DELETE FROM UX_SD_Buy_SharingCost_BuyTransaction");
            var third = WithDialogs(() => Header.Raise("OnMenuItem", "_menuSharingCostsFix"), AnswerYes);

            Assert.Equal(2, first.Count(t => t == "SmartBuy"));
            Assert.Equal(new[] { "SmartBuy" }, second);
            Assert.Equal(new[] { "SmartBuy" }, third);
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM BuyTransaction WHERE TransDocument IN ('FC', 'RCSD')")));
        }

        [Fact]
        public void The_costs_menu_rebuilds_missing_shares_silently_then_opens_the_window()
        {
            LoadPurchaseWithoutShares();

            // The missing shares are rebuilt before the cost window opens, so A1 at quantity 1
            // ends with its two shares.
            var titles = WithDialogs(() => Header.Raise("OnMenuItem", "_menuSharingCosts"), AnswerYes);

            Assert.Contains(Global.LabelSharingCost, titles);
            Assert.Equal(2, Shares().Rows.Count);
        }

        [Fact]
        public void The_generate_menu_gives_the_chosen_supplier_rules_for_the_items_without_one()
        {
            Open();

            WithDialogs(() => Header.Raise("OnMenuItem", App._FunctionGenerateSharingCostsForMissingItems), form =>
            {
                // Only the supplier window is driven. Message boxes and windows without a control
                // box are closed at once.
                if (!form.ControlBox || form.GetType().Name == "MessageBoxForm") { form.Close(); return; }
                var supplier = Find<ComboBox>(form, "comboBoxSupplier1");
                // The list's values are doubles, so supplier 2 is selected with 2d. Return is then
                // raised through the protected OnKeyDown, as a key press would raise it.
                supplier.SelectedValue = 2d;
                Raise(supplier, "OnKeyDown", new KeyEventArgs(Keys.Return));
            });

            Assert.Equal(8L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM UX_SD_Buy_SharingCost_Item WHERE SupplierID = 2")));
        }

        [Fact]
        public void The_import_menu_opens_the_wizard()
        {
            Open();

            var titles = WithDialogs(() => Header.Raise("OnMenuItem", App._FunctionImportDocuments));

            Assert.Equal(new[] { Global.LabelDocAssistant }, titles);
        }
    }
}
