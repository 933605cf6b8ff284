/*
 * Tests ExtensibilityHelper against the TestHost database and SmartApp engine. The tests seed
 * sharing-cost rules per item and supplier, turn a saved purchase's lines into shares, store them,
 * and post a linked cost document. They also cover table creation, rule filtering, generation of
 * missing rules, info-row upserts, share deletion and profile storage. Each test starts from
 * Reset(). SavePurchase, AddRule and Shares build the shared fixture that the document tests
 * reuse, and ItemScreenTests also calls AddRule.
 */
using S50cBO22;
using S50cCore22;
using S50cSys22;
using SmartBuy.Helpers;
using SmartBuy.Models;
using SmartBuy.Providers;
using SmartFramework.Sage50c.EF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    public class ExtensibilityHelperTests
    {
        readonly ExtensibilityHelper helper;

        public ExtensibilityHelperTests()
        {
            // Reset runs before the helper is built so that the helper sees the reset host and
            // each test starts without rules or shares from an earlier one.
            Reset();
            helper = new ExtensibilityHelper(SmartApp);
        }

        /// <summary>A saved purchase FC 1/n for supplier 1: A1 2 x 50 and A2 1 x 200.</summary>
        internal static ItemTransaction SavePurchase(bool taxIncluded = false)
        {
            // The lines total 100 for A1 (2 x 50) and 200 for A2 (1 x 200). The percentage rules
            // in Shares are taken from these line totals.
            var transaction = new ItemTransaction { TransDocument = "FC", TransSerial = "1", PartyID = 1, TransactionTaxIncluded = taxIncluded };
            transaction.Details.Add(new ItemTransactionDetailClass { ItemID = "A1", Quantity = 2, UnitPrice = 50 });
            transaction.Details.Add(new ItemTransactionDetailClass { ItemID = "A2", Quantity = 1, UnitPrice = 200 });
            SmartApp.Engine.DSOCache.ItemTransactionProvider.Save(transaction, false, false);
            return transaction;
        }

        /// <summary>
        /// A typeID of 1 stores FRETE as the type's item and any other typeID stores SEGURO. Those
        /// are the two items that the cost document's lines use. The start and end defaults span
        /// 2020 to 2099, so a rule with no dates is in force on the 2026 test dates.
        /// </summary>
        internal static void AddRule(string itemID, double supplierID, int typeID, decimal? value, decimal? percentage, string start = "2020-01-01", string end = "2099-12-31") =>
            Query("INSERT INTO UX_SD_Buy_SharingCost_Item (ItemID, SupplierID, SharingCostTypeID, SharingCostTypeIDItemID, SharingCostValue, SharingCostPercentage, DateStart, DateEnd) " +
                  "VALUES (@i, @s, @t, @ti, @v, @p, @ds, @de)", ("@i", itemID), ("@s", supplierID), ("@t", typeID), ("@ti", typeID == 1 ? "FRETE" : "SEGURO"),
                  ("@v", value), ("@p", percentage), ("@ds", DateTime.Parse(start)), ("@de", DateTime.Parse(end)));

        /// <summary>Shares of the saved purchase: A1 freight 5 and insurance 10 %, A2 freight 7.</summary>
        List<UX_SD_Buy_SharingCost_BuyTransaction> Shares(ItemTransaction transaction)
        {
            // The 10 % insurance on A1 comes to 10 of the 100 line total, so A1 carries 5 + 10 =
            // 15 and A2 carries 7. Passing true makes the rule lookup filter by date, and
            // 2026-06-01 falls inside the default range.
            AddRule("A1", 1, 1, 5, null);
            AddRule("A1", 1, 2, null, 10);
            AddRule("A2", 1, 1, 7, null);
            var shares = new List<UX_SD_Buy_SharingCost_BuyTransaction>();
            foreach (ItemTransactionDetail line in transaction.Details)
                helper.CalculateSharingCosts(line, transaction.TransactionTaxIncluded, helper.GetUXSDBuySharingCostItem(line.ItemID, 1, new DateTime(2026, 6, 1), true), shares);
            return shares;
        }

        [Fact]
        public void CreateTables_creates_the_project_tables_and_view_once()
        {
            // The view and one table are dropped first so the first CreateTables must rebuild
            // them. The second call checks that running it again on complete tables still returns
            // true.
            Query("DROP VIEW vw_UX_SD_Buy_SharingCost_BuyTransaction_Differences");
            Query("DROP TABLE UX_SD_Buy_SharingCost_BuyTransaction_Info_Type");

            Assert.True(new SQL(SmartApp).CreateTables());
            Assert.True(new SQL(SmartApp).CreateTables());

            // After both calls the schema holds seven objects whose names start with ux or vw_ux,
            // and two sharing-cost types are readable.
            Assert.Equal(7L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND (table_name LIKE 'ux%' OR table_name LIKE 'vw_ux%')")));
            Assert.Equal(2, helper.GetUXSDBuySharingCostType().Count);
        }

        [Fact]
        public void Purchase_save_stores_shares_and_posts_the_linked_cost_document()
        {
            var transaction = SavePurchase();
            var shares = Shares(transaction);

            helper.SaveSharingCosts(transaction, shares);
            // Rows may also be marked unlinked with empty keys and number -1.
            Query("UPDATE UX_SD_Buy_SharingCost_BuyTransaction SET TransDocumentSharingCost = '', TransSerialSharingCost = '', TransDocNumberSharingCost = -1");
            var response = helper.CreateSharingCostsDocumentSage(transaction, shares, "RCSD", "1");

            Assert.Equal(HttpStatusCode.OK, response.Status);
            // The stock lines carry each line's summed share: A1 gets 15 (5 + 10) and A2 gets 7.
            // The purchase total of other costs is 22.
            Assert.Equal(new[] { 15d, 7d }, helper.GetStockHistories("FC", "1", 1).OrderBy(s => s.LineItemID).Select(s => s.TotalOtherCostsAmount));
            Assert.Equal(22d, helper.GetBuyTransactions("FC", "1", 1).TotalOtherCostAmount);
            var cost = SmartApp.Engine.DSOCache.ItemTransactionProvider.GetItemTransaction(DocumentTypeEnum.dcTypePurchase, "1", "RCSD", 1);
            // The cost document groups the shares by type item. FRETE is 5 + 7 = 12 and SEGURO is
            // 10, and the document refers back to the purchase as FC 1/1.
            Assert.Equal(new[] { "FRETE:12", "SEGURO:10" }, cost.Details.Select(d => $"{d.ItemID}:{d.UnitPrice}"));
            Assert.Equal("FC 1/1", cost.ContractReferenceNumber);
            // There is one BuyShareOtherCostsDetails row per share, and the three shares make
            // three rows.
            Assert.Equal(3L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM BuyShareOtherCostsDetails WHERE TransDocument = 'RCSD' AND ShareTransDocument = 'FC'")));
            Assert.All(helper.GetUXSDBuySharingCostBuyTransaction("FC", "1", 1), s => Assert.Equal("RCSD/1/1", $"{s.TransDocumentSharingCost}/{s.TransSerialSharingCost}/{s.TransDocNumberSharingCost}"));
        }

        [Fact]
        public void Second_save_updates_the_same_rows_and_cost_document()
        {
            var transaction = SavePurchase();
            var shares = Shares(transaction);
            helper.SaveSharingCosts(transaction, shares);
            helper.CreateSharingCostsDocumentSage(transaction, shares, "RCSD", "1");

            // Changing A2's freight from 7 to 9 and saving again must rewrite the existing rows
            // and document instead of adding new ones.
            shares.First(s => s.ItemID == "A2").SharingCostFinal = 9;
            helper.SaveSharingCosts(transaction, shares);
            var response = helper.CreateSharingCostsDocumentSage(transaction, shares, "RCSD", "1");

            // The response still carries document number 1, and there is one RCSD purchase, so the
            // cost document is updated in place. Its total becomes FRETE 5 + 9 plus SEGURO 10 =
            // 24.
            Assert.Equal(1d, (double)response.Data.TransDocNumber);
            Assert.Equal(3, helper.GetUXSDBuySharingCostBuyTransaction("FC", "1", 1).Count);
            Assert.Equal(new[] { 15d, 9d }, helper.GetStockHistories("FC", "1", 1).OrderBy(s => s.LineItemID).Select(s => s.TotalOtherCostsAmount));
            var cost = SmartApp.Engine.DSOCache.ItemTransactionProvider.GetItemTransaction(DocumentTypeEnum.dcTypePurchase, "1", "RCSD", 1);
            Assert.Equal(24d, cost.TotalTransactionAmount);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM BuyTransaction WHERE TransDocument = 'RCSD'")));
        }

        [Fact]
        public void A_cost_document_that_misses_shares_warns_of_the_difference()
        {
            var transaction = SavePurchase();
            var shares = Shares(transaction);
            helper.SaveSharingCosts(transaction, shares);
            // The first posting, with all three shares, shows no dialog.
            Assert.Empty(WithDialogs(() => helper.CreateSharingCostsDocumentSage(transaction, shares, "RCSD", "1")));

            // Posting again with only A1's freight share leaves the document short of the stored
            // shares, and that raises exactly one warning dialog.
            var titles = WithDialogs(() => helper.CreateSharingCostsDocumentSage(transaction, shares.Take(1).ToList(), "RCSD", "1"));

            Assert.Equal(new[] { "Sharing Cost Difference Warning" }, titles);
        }

        [Fact]
        public void Shares_take_a_fixed_value_before_a_percentage_of_the_line_total_and_are_updated_in_place()
        {
            // TotalAmount 100 is the base when tax is excluded, and TotalTaxIncludedAmount 123 is
            // the base when it is included.
            var line = new ItemTransactionDetailClass { ItemID = "A1", LineItemID = 1, TotalAmount = 100, TotalTaxIncludedAmount = 123 };
            var rules = new List<UX_SD_Buy_SharingCost_Item>
            {
                new UX_SD_Buy_SharingCost_Item { ItemID = "A1", SharingCostTypeID = 1, SharingCostValue = 5, SharingCostPercentage = 50 },
                new UX_SD_Buy_SharingCost_Item { ItemID = "A1", SharingCostTypeID = 2, SharingCostValue = 0, SharingCostPercentage = 10 }
            };
            var shares = new List<UX_SD_Buy_SharingCost_BuyTransaction>();

            helper.CalculateSharingCosts(line, false, rules, shares);
            Assert.Equal(new decimal?[] { 5, 10 }, shares.Select(s => s.SharingCostFinal));

            // The second call reuses the same list. It still holds two shares with new amounts,
            // which shows existing shares are updated and not appended.
            helper.CalculateSharingCosts(line, true, rules, shares);
            Assert.Equal(new decimal?[] { 5, 12.3m }, shares.Select(s => s.SharingCostFinal));
        }

        [Fact]
        public void Rules_are_filtered_by_item_supplier_and_for_new_documents_by_date()
        {
            AddRule("A1", 1, 1, 5, null);
            // This rule's dates cover only 2025, so the date-filtered lookup for 2026-06-01 drops
            // it.
            AddRule("A1", 1, 2, 5, null, "2025-01-01", "2025-12-31");
            AddRule("A1", 2, 1, 5, null);
            AddRule("A2", 1, 1, 5, null);
            var date = new DateTime(2026, 6, 1);

            // With the date filter on, A1 for supplier 1 keeps only the open-ended freight rule.
            // Without it both A1 rules for supplier 1 match.
            Assert.Single(helper.GetUXSDBuySharingCostItem("A1", 1, date, true));
            Assert.Equal(2, helper.GetUXSDBuySharingCostItem("A1", 1, date, false).Count);
            // An empty item ID matches every item, giving three rules for supplier 1. A supplier
            // of 0 also matches every supplier, giving all four rules.
            Assert.Equal(3, helper.GetUXSDBuySharingCostItem("", 1, date, false).Count);
            Assert.Equal(4, helper.GetUXSDBuySharingCostItem("", 0, date, false).Count);
        }

        [Fact]
        public void Missing_rules_get_one_rule_a_type_alternating_value_and_percentage()
        {
            AddRule("A1", 1, 1, 5, null);

            // Only A1 has a rule beforehand. A2, FRETE and SEGURO each get one rule per type, so 3
            // x 2 = 6 rules are created.
            var (result, message) = helper.GenerateSharingCostsForMissingItems(1);

            Assert.True(result);
            Assert.Equal(string.Empty, message);
            var created = helper.GetUXSDBuySharingCostItem("", 1, DateTime.Now, false).Where(r => r.ItemID != "A1").ToList();
            Assert.Equal(6, created.Count);
            Assert.Equal(new[] { "A2", "FRETE", "SEGURO" }, created.Select(r => r.ItemID).Distinct().OrderBy(i => i));
            // Each created rule has exactly a value or a percentage, never both. The values
            // account for half of them, 3 of 6, and every date range covers the current time.
            Assert.All(created, r => Assert.True(r.SharingCostValue.HasValue ^ r.SharingCostPercentage.HasValue));
            Assert.Equal(3, created.Count(r => r.SharingCostValue.HasValue));
            Assert.All(created, r => Assert.True(r.DateStart < DateTime.Now && r.DateEnd > DateTime.Now));
        }

        [Fact]
        public void Info_rows_are_upserted_once_with_the_memo_cut_at_499()
        {
            var memo = new string('m', 600);
            // Each row is written twice with the same keys: first with a short memo, then with 600
            // characters. The reads must find a single row whose memo was cut to 499.
            for (int i = 0; i < 2; i++)
            {
                helper.AddUXSDBuySharingCostBuyTransactionInfoLine(new UX_SD_Buy_SharingCost_BuyTransaction_Info_Line { TransDocument = "FC", TransSerial = "1", TransDocNumber = 1, ItemID = "A1", Memo = i == 0 ? "a" : memo });
                helper.AddUXSDBuySharingCostBuyTransactionInfoType(new UX_SD_Buy_SharingCost_BuyTransaction_Info_Type { TransDocument = "FC", TransSerial = "1", TransDocNumber = 1, SharingCostTypeID = 1, Memo = i == 0 ? "a" : memo });
                helper.AddUXSDBuySharingCostBuyTransactionInfoTotal(new UX_SD_Buy_SharingCost_BuyTransaction_Info_Total { TransDocument = "FC", TransSerial = "1", TransDocNumber = 1, Memo = i == 0 ? "a" : memo, Observations = "<p>obs</p>" });
            }

            Assert.Equal(499, helper.GetUXSDBuySharingCostBuyTransactionInfoLine("FC", "1", 1).Single().Memo.Length);
            Assert.Equal(499, helper.GetUXSDBuySharingCostBuyTransactionInfoType("FC", "1", 1).Single().Memo.Length);
            var total = helper.GetUXSDBuySharingCostBuyTransactionInfoTotal("FC", "1", 1);
            // The total row's observations are stored as given while its memo is cut like the
            // others.
            Assert.Equal((499, "<p>obs</p>"), (total.Memo.Length, total.Observations));
        }

        [Fact]
        public void Deleted_shares_leave_the_database()
        {
            var transaction = SavePurchase();
            var shares = Shares(transaction);
            helper.SaveSharingCosts(transaction, shares);

            // DeleteSharingCosts gets the same share list that was saved and must remove all three
            // rows for FC 1/1.
            helper.DeleteSharingCosts(shares);

            Assert.Empty(helper.GetUXSDBuySharingCostBuyTransaction("FC", "1", 1));
        }

        [Fact]
        public void Stored_profiles_are_read_back_as_default_profiles()
        {
            // With nothing stored yet, the database read returns an empty profile list.
            Assert.Empty(helper.ReadProfilesDataBase().Profiles);
            var container = new ProfileContainer();
            container.Profiles.Add(new Default { ProfileName = "Compras", Active = true, QuerySQL = App.QuerySQLDefault });
            // Saves the container under the app's title ID through ProviderSettingsConverter. The
            // read below must bring the entry back as a Default with its name, active flag and
            // query intact.
            SmartApp.Settings.SetLocalSetttings(App._AppTitleIDDocAssistant, container, new ProviderSettingsConverter());

            var profile = (Default)helper.ReadProfilesDataBase().Profiles.Single();

            Assert.Equal(("Compras", true, App.QuerySQLDefault), (profile.ProfileName, profile.Active, profile.QuerySQL));
        }
    }
}
