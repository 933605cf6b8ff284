/*
 * Tests the item screen's sharing-cost panel through ItemHandler events. The handler is attached
 * to an ExtenderEvents instance. OpenItem raises OnInitialize with a ManagementConsole and then
 * OnLoad for an item, and returns the single panel the console holds. Insert and Delete work the
 * panel's controls the way a user would. Raising OnSave with an Item stores the panel's rules, and
 * the tests read them back through ExtensibilityHelper.
 */
using S50cBL22;
using S50cBO22;
using SmartBuy.Localization;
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
    public class ItemScreenTests
    {
        readonly ExtenderEvents events = new ExtenderEvents();
        readonly ManagementConsole console = new ManagementConsole();

        public ItemScreenTests()
        {
            Reset();
            new ItemHandler(SmartApp).SetEventHandler(events);
        }

        FormItemTab OpenItem(string itemID)
        {
            // OnInitialize must succeed before OnLoad, since the panel is read from the console it
            // was given.
            Assert.True(events.Raise("OnInitialize", new ExtendedPropertyList { ["IManagementConsole"] = console }).Success);
            events.Raise("OnLoad", new Item { ItemID = itemID });
            console.Window.Show();
            return (FormItemTab)console.Panels.Single();
        }

        static void Insert(Control tab, double supplierID, int typeID, bool percentage, string text, DateTime? start = null, DateTime? end = null)
        {
            // Picks supplier, type, value or percentage mode, amount and dates, then clicks
            // Insert. When no dates are given the rule covers the whole of 2026.
            Find<ComboBox>(tab, "cbSupplier").SelectedValue = supplierID.ToString();
            Find<ComboBox>(tab, "cbSharingCostTypeID").SelectedValue = typeID;
            Find<ComboBox>(tab, "cbValueOrPercentage").SelectedIndex = percentage ? 1 : 0;
            Find<TextBox>(tab, "txSharingCostValueOrPercentage").Text = text;
            Find<DateTimePicker>(tab, "dtpDateStart").Value = start ?? new DateTime(2026, 1, 1);
            Find<DateTimePicker>(tab, "dtpDateEnd").Value = end ?? new DateTime(2026, 12, 31);
            Find<Button>(tab, "bInsert").PerformClick();
        }

        /// <summary>Clicks the row's Delete button.</summary>
        static void Delete(Control tab, int row)
        {
            var grid = Find<DataGridView>(tab, "dtSharingCostItem");
            // The Delete button lives in a grid column, so the click is simulated by raising the
            // cell content click for that column on the given row.
            Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(grid.Columns[Global.TableCostSharingDelete].Index, row));
        }

        static DataTable Grid(Control tab) => (DataTable)Find<DataGridView>(tab, "dtSharingCostItem").DataSource;

        [Fact]
        public void Item_rules_are_added_in_the_panel_and_saved_with_the_item()
        {
            ExtensibilityHelperTests.AddRule("A1", 2, 2, null, 10);
            var tab = OpenItem("A1");
            // The only rule shown at first is the seeded supplier 2 insurance at 10 %.
            Assert.Equal(1, Grid(tab).Rows.Count);

            Insert(tab, 1, 1, false, "2,5");
            Assert.Equal(2, Grid(tab).Rows.Count);
            // The total is 2.5 plus 1 from the 10 % rule, so the panel bases A1's percentage on
            // 10.
            Assert.Equal("Total Cost3,5000 $", Find<Label>(tab, "lbTotalSharingCost").Text);

            events.Raise("OnSave", new ExtendedPropertyList { ["Data"] = new Item { ItemID = "A1" }, ["IsNew"] = false });

            var rules = new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostItem("A1", 0, DateTime.Now, false).OrderBy(r => r.SupplierID).ToList();
            Assert.Equal(new[] { 1d, 2d }, rules.Select(r => r.SupplierID));
            Assert.Equal(2.5m, rules[0].SharingCostValue);
            Assert.Equal(10m, rules[1].SharingCostPercentage);

            events.Raise("OnLoad", new Item { ItemID = "A1" });
            Assert.Equal(2, Grid(tab).Rows.Count);
            Delete(tab, 0);
            // The deleted row leaves both the grid and its table, so the next save keeps only the
            // supplier 2 rule.
            Assert.Equal((1, 1), (Find<DataGridView>(tab, "dtSharingCostItem").Rows.Count, Grid(tab).Rows.Count));
            events.Raise("OnSave", new ExtendedPropertyList { ["Data"] = new Item { ItemID = "A1" }, ["IsNew"] = false });

            Assert.Single(new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostItem("A1", 0, DateTime.Now, false));
        }

        [Fact]
        public void Deleting_the_last_row_of_the_first_item_shown_drops_it_from_the_grid_the_total_and_the_save()
        {
            ExtensibilityHelperTests.AddRule("A1", 2, 2, null, 8);
            var tab = OpenItem("A1");
            Insert(tab, 1, 1, false, "0,35");
            Insert(tab, 1, 2, false, "0,5");

            // Row 2 is the 0,5 rule that was just inserted. It is removed before it is saved and
            // replaced by 0,25.
            Delete(tab, 2);
            Insert(tab, 1, 2, false, "0,25");
            events.Raise("OnSave", new ExtendedPropertyList { ["Data"] = new Item { ItemID = "A1" }, ["IsNew"] = false });

            Assert.Equal(3, Find<DataGridView>(tab, "dtSharingCostItem").Rows.Count);
            // The total is 0,35 + 0,25 plus 8 % of A1's base of 10 (0,8) = 1,4. The supplier 2
            // rule is stored with no value because it is a percentage.
            Assert.Equal("Total Cost1,4000 $", Find<Label>(tab, "lbTotalSharingCost").Text);
            Assert.Equal(new[] { "1/1/0,35", "1/2/0,25", "2/2/" }, new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostItem("A1", 0, DateTime.Now, false)
                .OrderBy(r => r.SupplierID).ThenBy(r => r.SharingCostTypeID).Select(r => $"{r.SupplierID}/{r.SharingCostTypeID}/{r.SharingCostValue:0.##}"));
        }

        [Fact]
        public void Another_item_takes_its_own_sale_price_and_a_new_item_saved_takes_the_panel()
        {
            ExtensibilityHelperTests.AddRule("A1", 1, 1, null, 10);
            ExtensibilityHelperTests.AddRule("A2", 1, 1, null, 10);
            var tab = OpenItem("A1");
            // The same 10 % rule gives 1 for A1 and 2 for A2 after reloading, so each item uses
            // its own price.
            Assert.Equal("Total Cost1,0000 €", Find<Label>(tab, "lbTotalSharingCost").Text);

            events.Raise("OnLoad", new Item { ItemID = "A2" });
            Assert.Equal("Total Cost2,0000 €", Find<Label>(tab, "lbTotalSharingCost").Text);

            events.Raise("OnNew", new Item());
            // Saving a new item hands its ID to the panel. The rule inserted afterwards is stored
            // under FRETE.
            events.Raise("OnSave", new ExtendedPropertyList { ["Data"] = new Item { ItemID = "FRETE" }, ["IsNew"] = true });
            Assert.Equal("FRETE", tab.ItemID);
            Insert(tab, 1, 2, false, "3");
            events.Raise("OnSave", new ExtendedPropertyList { ["Data"] = new Item { ItemID = "FRETE" }, ["IsNew"] = false });
            Assert.Equal(3m, new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostItem("FRETE", 1, DateTime.Now, false).Single().SharingCostValue);
        }

        [Fact]
        public void Amounts_shown_for_a_quantity_are_stored_per_unit()
        {
            ExtensibilityHelperTests.AddRule("A1", 1, 1, 5, null);
            // This panel is built directly with a quantity of 3, so the stored per-unit value of 5
            // is shown as 15. SaveForm divides it back, and 5 is stored.
            using (var tab = new FormItemTab(SmartApp, true) { SupplierID = 1, CurrentDate = DateTime.Now, Quantity = 3, ItemID = "A1" })
            {
                Assert.Equal(15m, tab.GetData().Single().SharingCostValue);
                tab.SaveForm();
            }

            Assert.Equal(5m, new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostItem("A1", 1, DateTime.Now, false).Single().SharingCostValue);
        }

        [Fact]
        public void The_panel_refuses_wrong_rules_with_their_message()
        {
            var messages = HostMessages();
            var tab = OpenItem("A1");

            // Each refused input adds one host message, in order: text that is not a number, a
            // percentage over 100, a value of 0, and a negative percentage.
            Insert(tab, 1, 1, false, "abc");
            Insert(tab, 1, 1, true, "101");
            Insert(tab, 1, 1, false, "0");
            Insert(tab, 1, 2, true, "-1");
            Insert(tab, 1, 1, false, "3");
            // The value 3 is accepted. The rule for 4 has dates that overlap it, so it is refused,
            // and the grid keeps one row.
            Insert(tab, 1, 1, false, "4", new DateTime(2026, 6, 1), new DateTime(2027, 6, 1));

            Assert.Equal(new[] { Global.ErrorInvalidNumber, Global.ErrorPercentageValueCannotBeSuperiorTo100, Global.ErrorValueValueCannotBeLessTo0,
                Global.ErrorPercentageValueCannotBeLessTo0, Global.ErrorDatesIntercept }, messages);
            Assert.Equal(1, Grid(tab).Rows.Count);
        }
    }
}
