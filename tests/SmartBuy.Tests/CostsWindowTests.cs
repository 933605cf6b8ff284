/*
 * Drives the purchase sharing-cost window through its grids, chart and editor and checks both what
 * it shows and what it stores. OpenWindow builds and saves a three-line purchase, reopens it and
 * opens the window from the header menu. It hands the cost window, or an item tab opened from it,
 * to the test's callbacks and closes every form afterwards. The windows are closed by the time
 * OpenWindow returns, so each test copies the tables it needs inside its callback and asserts on
 * those copies afterwards. The expected values come from line totals of 100, 200 and 100.
 */
using S50cBL22;
using SmartBuy.Localization;
using SmartBuy.Sage50c.Forms;
using SmartBuy.Sage50c.Forms.UserControls;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    public class CostsWindowTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for every test, so each test gets a fresh
        /// purchase helper.
        /// </summary>
        readonly PurchaseTests purchase = new PurchaseTests();

        /// <summary>A saved purchase FC 1/1 with A1 2 x 50, A2 1 x 200 and A1 1 x 100, and shares of two types.</summary>
        FormBuyTransactionSharingCost OpenWindow(Action<FormBuyTransactionSharingCost> use, Action<FormItemTab> itemWindow = null)
        {
            purchase.Open();
            purchase.AddLine("A1", 2, 50);
            purchase.AddLine("A2", 1, 200);
            purchase.AddLine("A1", 1, 100);
            // The purchase must be saved so that the reopened document and the cost window work on
            // a stored FC 1/1.
            Assert.True(purchase.Manager.TransactionFinishCompleted(true));
            purchase.Open(load: true);
            FormBuyTransactionSharingCost window = null;
            // The cost window is passed to use and then closed. An item tab goes to itemWindow
            // only when one is given. Any other form with a control box is closed, so no dialog is
            // left open to block the test.
            WithDialogs(() => purchase.Header.Raise("OnMenuItem", "_menuSharingCosts"), form =>
            {
                if (form is FormBuyTransactionSharingCost costs)
                {
                    window = costs;
                    use(costs);
                    costs.Close();
                }
                else if (form is FormItemTab tab && itemWindow != null)
                {
                    itemWindow(tab);
                    tab.Close();
                }
                else if (form.ControlBox) form.Close();
            });
            // The window is closed by now, so callers read its grids inside use and not through
            // this return value.
            return window;
        }

        [Fact]
        public void The_window_shows_edits_and_saves_the_shares_of_the_document()
        {
            DataTable lines = null, totals = null;
            double[] pie = null;
            string[] types = null;
            OpenWindow(window =>
            {
                var grid = Find<DataGridView>(window, "dtGridBuyTransactionView");
                Edit(grid, "ListSharingCost-2-Percentage", 1, "5");
                Edit(grid, "ListSharingCost-1-UnitValue", 2, "4");
                Find<DataGridView>(window, "dtGridBuyTransactionViewTotals").Columns.Cast<DataGridViewColumn>().ToList();
                lines = ((DataTable)grid.DataSource).Copy();
                totals = ((DataTable)Find<DataGridView>(window, "dtGridBuyTransactionViewTotals").DataSource).Copy();
                pie = Find<Chart>(window, "chartPercentage").Series[0].Points.Select(p => p.Value).ToArray();
                types = ((DataTable)Find<DataGridView>(window, "dtGridBuyTransactionViewTypes").DataSource).Rows.Cast<DataRow>().Select(r => r["Tipo"].ToString()).ToArray();
                grid["Memo", 1].Value = "frete urgente";
                Find<HtmlEditor>(window, "htmlEditor1").HtmlContent = "<p>Contentor 40'</p>";
                Assert.True(window.Save());
            });

            Assert.Equal(new[] { "Frete", "Seguro" }, types);
            // Rows 0 and 1 keep their Frete values. Row 2 becomes unit value 4 times quantity 1,
            // which is 4.
            Assert.Equal(new[] { 10m, 7m, 4m }, lines.Rows.Cast<DataRow>().Select(r => Math.Round(Convert.ToDecimal(r["ListSharingCost-1-Value"]), 2)));
            // The 5% Seguro share on row 1 is taken of its line total of 200, which gives 10, the
            // same as the other rows.
            Assert.Equal(new[] { 10m, 10m, 10m }, lines.Rows.Cast<DataRow>().Select(r => Math.Round(Convert.ToDecimal(r["ListSharingCost-2-Value"]), 2)));
            // The total other cost is the Frete values 10 + 7 + 4 plus the Seguro values 3 × 10,
            // which is 51.
            Assert.Equal(51m, Math.Round(Convert.ToDecimal(totals.Rows[0][Global.TableTotalOtherCostAmount]), 2));
            Assert.Equal(new[] { 52.38, 47.62 }, pie);
            var stored = new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostBuyTransaction("FC", "1", 1);
            // The stored final shares add up to the same 51 that the totals grid shows.
            Assert.Equal(51m, Math.Round(stored.Sum(s => s.SharingCostFinal ?? 0), 2));
            Assert.Equal("<p>Contentor 40'</p>", new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostBuyTransactionInfoTotal("FC", "1", 1).Memo);
            Assert.Equal("frete urgente", new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostBuyTransactionInfoLine("FC", "1", 1).Single(l => l.ItemID == "A2").Memo);
        }
    

        [Fact]
        public void A_value_typed_in_the_totals_row_is_spread_over_the_lines_by_their_totals()
        {
            DataTable lines = null;
            OpenWindow(window =>
            {
                Edit(Find<DataGridView>(window, "dtGridBuyTransactionViewTotals"), "ListSharingCost-2-Value", 0, "60");
                Edit(Find<DataGridView>(window, "dtGridBuyTransactionViewTotals"), "ListSharingCost-1-Percentage", 0, "1");
                lines = ((DataTable)Find<DataGridView>(window, "dtGridBuyTransactionView").DataSource).Copy();
            });

            // The 60 typed in the totals row is split by line totals 100/200/100 out of 400: 60 ×
            // 100 / 400 = 15, and 60 × 200 / 400 = 30.
            Assert.Equal(new[] { 15m, 30m, 15m }, lines.Rows.Cast<DataRow>().Select(r => Math.Round(Convert.ToDecimal(r["ListSharingCost-2-Value"]), 2)));
            // A 1% share of each line total gives 1, 2 and 1.
            Assert.Equal(new[] { 1m, 2m, 1m }, lines.Rows.Cast<DataRow>().Select(r => Math.Round(Convert.ToDecimal(r["ListSharingCost-1-Value"]), 2)));
            // The unit value is the share divided by the line's quantity: row 0 has quantity 2, so
            // 1 / 2 = 0.5; the other rows have quantity 1.
            Assert.Equal(new[] { 0.5m, 2m, 1m }, lines.Rows.Cast<DataRow>().Select(r => Math.Round(Convert.ToDecimal(r["ListSharingCost-1-UnitValue"]), 2)));
        }

        [Fact]
        public void A_cost_edited_in_the_sorted_grid_updates_its_own_line_and_the_totals_follow_the_horizontal_scroll()
        {
            DataTable lines = null;
            int[] offsets = null;
            OpenWindow(window =>
            {
                var grid = Find<DataGridView>(window, "dtGridBuyTransactionView");
                var totals = Find<DataGridView>(window, "dtGridBuyTransactionViewTotals");
                // After sorting by quantity, display row 0 is no longer the first row of the
                // DataTable. The assertions therefore check that the edit landed on the line that
                // was shown, not on the table's row 0.
                grid.Sort(grid.Columns[Global.TableQuantity], System.ComponentModel.ListSortDirection.Ascending);
                Edit(grid, "ListSharingCost-1-Value", 0, "30");
                lines = ((DataTable)grid.DataSource).Copy();
                // A narrow window makes the grid wide enough to scroll horizontally, so an offset
                // of 74 can take effect.
                window.Width = 400;
                Application.DoEvents();
                grid.HorizontalScrollingOffset = 74;
                Raise(grid, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbPosition, 0, 74, ScrollOrientation.HorizontalScroll));
                offsets = new[] { grid.HorizontalScrollingOffset, totals.HorizontalScrollingOffset };
            });

            Assert.Equal(30m, lines.Rows.Cast<DataRow>().Max(r => Convert.ToDecimal(r["ListSharingCost-1-Value"])));
            // Each line's total other cost must equal its two shares added up, compared to 2
            // decimal places.
            Assert.All(lines.Rows.Cast<DataRow>(), r => Assert.Equal(Convert.ToDecimal(r["ListSharingCost-1-Value"]) + Convert.ToDecimal(r["ListSharingCost-2-Value"]), Convert.ToDecimal(r[Global.TableTotalOtherCostAmount]), 2));
            // The totals grid must be scrolled to the same offset as the lines grid, so their
            // columns stay aligned.
            Assert.Equal(new[] { 74, 74 }, offsets);
        }

        [Fact]
        public void A_document_without_shares_is_shown_and_still_lays_out()
        {
            ExtensibilityHelperTests.SavePurchase();
            using (var window = new FormBuyTransactionSharingCost(SmartApp) { Document = "FC-1-1" })
            {
                window.Show();
                Application.DoEvents();
                // Widening the window after the first layout checks that the grid inside the first
                // tab resizes to fill its container's new client width.
                window.Width += 200;
                Application.DoEvents();
                var grid = Find<TabControl>(window, "tabControl1").TabPages[0].Controls[0];

                Assert.Equal(grid.ClientSize.Width, grid.Controls[0].Width);
            }
        }

        [Fact]
        public void Stored_observations_are_in_the_editor_and_kept_by_a_save_made_on_the_grid_tab()
        {
            const string memo = "<p>Contentor 20' Leixões</p>";
            // The memo is stored before the window opens, so the editor must load it rather than
            // receive it from an edit.
            Query("INSERT INTO UX_SD_Buy_SharingCost_BuyTransaction_Info_Total (TransDocument, TransSerial, TransDocNumber, Memo, Observations) VALUES ('FC', '1', 1, @memo, '')", ("@memo", memo));
            string shown = null;
            OpenWindow(window =>
            {
                var editor = Find<HtmlEditor>(window, "htmlEditor1");
                // The editor fills its content after the window opens, so the test pumps messages
                // for up to 100 × 10 ms until HtmlContent is no longer empty.
                for (var wait = 0; wait < 100 && editor.HtmlContent == string.Empty; wait++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                shown = editor.HtmlContent;
                // The edit and the save happen on the grid tab, and the stored memo must still
                // come through unchanged.
                Edit(Find<DataGridView>(window, "dtGridBuyTransactionView"), "ListSharingCost-1-UnitValue", 2, "4");
                Assert.True(window.Save());
            });

            Assert.Equal(memo, shown);
            Assert.Equal(memo, new Helpers.ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostBuyTransactionInfoTotal("FC", "1", 1).Memo);
        }

        [Fact]
        public void A_double_click_on_a_line_shows_the_shares_of_its_item_in_the_document_once()
        {
            string[] shown = null;
            bool inputShown = true;
            OpenWindow(window =>
            {
                var grid = Find<DataGridView>(window, "dtGridBuyTransactionView");
                // The arguments are column 0 and row 2, so the double-click is on the third line,
                // which is item A1.
                Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 2));
            }, tab =>
            {
                var grid = Find<DataGridView>(tab, "dtSharingCostItem");
                // Each row prints its type, then its value and its percentage with no separator; a
                // missing value or percentage prints as nothing.
                shown = grid.Visible ? grid.Rows.Cast<DataGridViewRow>().Select(r => $"{r.Cells[Global.TableCostSharingTypeText].Value} {r.Cells[Global.TableCostSharingValue].Value:0.##}{r.Cells[Global.TableCostSharingPercentage].Value:0.##}").ToArray() : null;
                inputShown = Find<Button>(tab, "bInsert").Visible;
            });

            // Both A1 lines appear, one row per share type, and the A2 line does not.
            Assert.Equal(new[] { "Frete 10", "Frete 5", "Seguro 10", "Seguro 10" }, shown);
            // The item tab opened from the cost window must not show its insert button.
            Assert.False(inputShown);
        }
    }
}
