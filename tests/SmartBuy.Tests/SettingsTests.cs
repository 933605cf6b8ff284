/*
 * Drives the host's system parameters handler through a management console created here, and
 * checks what its two panels show and store. The constructor resets the data, wires the handler to
 * events, raises OnInitialize with the console and shows the console window. Each test then edits
 * controls by name and runs the validating and save events or the editor's own save. Results are
 * read back from local settings, the database and a freshly loaded wizard profile list.
 */
using PresentationControls;
using S50cBL22;
using SmartBuy.Models;
using SmartBuy.Providers;
using SmartBuy.Sage50c.Components;
using SmartBuy.Sage50c.Forms.Settings;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartBuy.Sage50c.Handlers;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    /// <summary>The host's system parameters screen, behind the licence gate: the test builds the handler.</summary>
    public class SettingsTests
    {
        readonly ExtenderEvents events = new ExtenderEvents();
        readonly ManagementConsole console = new ManagementConsole();
        /// <summary>
        /// The handler gets this app. The save test checks that its Settings change along with the
        /// stored ones.
        /// </summary>
        readonly App app = new App(SmartApp) { Settings = new SettingsModel { TransDocuments = new System.Collections.Generic.List<string> { "FC" }, TransSerial = "1", ShowSharingCostWindow = true } };

        public SettingsTests()
        {
            Reset();
            new SystemInfoHandler(SmartApp, app).SetEventHandler(events);
            // OnInitialize must succeed with the console under IManagementConsole. The tests then
            // use Panels[0] as the settings panel and Panels[1] as the profiles panel.
            Assert.True(events.Raise("OnInitialize", new ExtendedPropertyList { ["IManagementConsole"] = console }).Success);
            console.Window.Show();
        }

        [Fact]
        public void The_settings_panel_shows_and_stores_documents_series_window_flag_and_cost_types()
        {
            var panel = (UserControlSettings)console.Panels[0];
            var documents = Find<CheckBoxComboBox>(panel, "comboBoxTransDocument1").CheckBoxItems;
            // Checked entries are read through the Value of their wrapped item. Before any edit
            // only FC, taken from app's settings, is checked.
            Assert.Equal(new[] { "FC" }, documents.Where(d => d.Checked).Select(d => ((ObjectSelectionWrapper<ComboboxItem>)d.ComboBoxItem).Item.Value));
            Assert.Equal("1", Find<ComboBox>(panel, "comboBoxTransSerial1").SelectedValue);

            documents.Single(d => ((ObjectSelectionWrapper<ComboboxItem>)d.ComboBoxItem).Item.Value.Equals("RCSD")).Checked = true;
            Find<ComboBox>(panel, "comboBoxTransSerial1").SelectedValue = "2";
            Find<CheckBox>(panel, "cbShowSharingCostWindow").Checked = false;
            var grid = Find<DataGridView>(panel, "dtSharingCostsTypes");
            // Row 1 (Seguro) is renamed and row 2 becomes a new type Transporte with item FRETE.
            // Row 0 (Frete) is then deleted, so the stored types end as Seguro CIF with SEGURO and
            // Transporte with FRETE.
            Edit(grid, "Designação", 1, "Seguro CIF");
            Edit(grid, "Designação", 2, "Transporte");
            Edit(grid, "Artigo", 2, "FRETE");
            ((DataTable)grid.DataSource).Rows[0].Delete();
            // Validation must pass before OnSave. The save then updates both the stored local
            // settings and app's live settings.
            Assert.True(events.Raise("OnValidating", new ExtendedPropertyList()).Success);
            events.Raise("OnSave", new ExtendedPropertyList());

            var stored = SmartApp.Settings.GetLocalSettings<SettingsModel>();
            Assert.Equal(new[] { "FC", "RCSD" }, stored.TransDocuments.OrderBy(d => d));
            Assert.Equal(("2", false), (stored.TransSerial, stored.ShowSharingCostWindow));
            Assert.Equal("2", app.Settings.TransSerial);
            Assert.Equal(new[] { "Seguro CIF/SEGURO", "Transporte/FRETE" }, new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostType().Select(t => $"{t.desig}/{t.ItemID}").OrderBy(d => d));
            // After the save, the grid lists the two kept types followed by one empty row.
            Assert.Equal(new[] { "Seguro CIF", "Transporte", "" }, ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r["Designação"].ToString()));
        }

        [Fact]
        public void A_profile_saved_in_the_editor_is_offered_to_the_import_wizard_and_needs_a_name()
        {
            var editor = (UserControlProfiles)console.Panels[1];
            ((TabControl)console.Window.Controls[0]).SelectedIndex = 1;
            // Saving without a name fails and shows one SmartBuy window.
            var titles = WithDialogs(() => Assert.False(editor.SaveProfile()));
            Find<TextBox>(editor, "TbProfileName").Text = "Fornecedores";

            Assert.True(editor.SaveProfile());

            Assert.Equal(new[] { "SmartBuy" }, titles);
            var profile = (Default)new Helpers.ExtensibilityHelper(SmartApp).ReadProfilesDataBase().Profiles.Single();
            // The saved profile is active and takes the default query, the default mapping
            // destinations and the document FC. Because it is active, the wizard list that loads
            // only active profiles offers it.
            Assert.Equal(("Fornecedores", true, App.QuerySQLDefault.Trim(), "FC"), (profile.ProfileName, profile.Active, profile.QuerySQL.Trim(), profile.TransDoc));
            Assert.Equal(App.MappingFields.Select(m => m.Destination), profile.MappingFields.Select(m => m.Destination));
            var wizardProfiles = new ComboBoxPerfil { LoadOnlyActive = true, ShowNewProfile = false };
            wizardProfiles.RefreshProfiles();
            Assert.Equal(new object[] { "Fornecedores" }, wizardProfiles.Items.Cast<object>());
        }
    }
}
