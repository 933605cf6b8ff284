/*
 * Distributes extra purchase costs ("sharing costs") over the lines of a purchase document and
 * keeps a separate cost document in step with them. Each database method opens its own short-lived
 * DatabaseConnection from SmartApp's connection string, loads results into memory before the
 * context is disposed, and saves before returning. CalculateSharingCosts builds or refreshes
 * in-memory cost rows for one detail line from the per-item cost rules. SaveSharingCosts writes
 * their totals into stock history and the buy header and upserts the rows.
 * CreateSharingCostsDocumentSage or CreateSharingCostsDocument then inserts or rebuilds a cost
 * document with one line per cost type, links it back to the original lines and warns when a
 * database view reports a gap.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartBuy.Models;
using SmartFramework.Core;
using SmartFramework.Sage50c.Interfaces;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Extensions.Collections;
using SmartFramework.Sage50c.Helpers;
using S50cBO22;
using S50cDL22;
using S50cSys22;
using System.Net;
using MessageBox = System.Windows.Forms.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using SmartFramework.Sage50c.Controllers.Sage;

namespace SmartBuy.Helpers
{
    public class ExtensibilityHelper
    {
        /// <summary>
        /// Year-month-day pattern with a four-digit year and zero-padded two-digit month and day.
        /// </summary>
        public const string _dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Static, so one list is shared by every instance of the helper rather than held per
        /// instance.
        /// </summary>
        public static List<UX_SD_SyncLogs> SyncLog = new List<UX_SD_SyncLogs>();


        /// <summary>
        /// Supplies the connection string, the engine providers and serializer, the logger, the DTO
        /// query helper and the query controller; every instance method reads it, so it must not be
        /// null.
        /// </summary>
        ISmartApp SmartApp;
        public ExtensibilityHelper(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        /// <summary>
        /// Returns every cost type row, unfiltered. ToList runs inside the using block so the list
        /// is complete before the context is disposed.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_Type> GetUXSDBuySharingCostType()
        {
            List<UX_SD_Buy_SharingCost_Type> myList = null;
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                myList = dbContext.UX_SD_Buy_SharingCost_Type.ToList();
            }

            return myList;
        }

        /// <summary>
        /// Returns the first buy header whose document code, serial and number all match, or null
        /// when none does.
        /// </summary>
        public BuyTransaction GetBuyTransactions(string transDocument, string transSerial, long transDocNumber)
        {
            BuyTransaction itemBuyTransaction = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                itemBuyTransaction = dbContext.BuyTransactions
                                            .Where(buy => buy.TransDocument == transDocument &&
                                                   buy.TransSerial == transSerial &&
                                                   buy.TransDocNumber == transDocNumber)
                                            .FirstOrDefault();
            }

            return itemBuyTransaction;
        }

        /// <summary>
        /// Returns the stored cost rows of one document ordered by cost type ID; an unknown key
        /// gives an empty list, not null.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction> GetUXSDBuySharingCostBuyTransaction(string transDocument, string transSerial, long transDocNumber)
        {
            List<UX_SD_Buy_SharingCost_BuyTransaction> myList = null;
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                myList = dbContext.UX_SD_Buy_SharingCost_BuyTransaction.Where(transaction => transaction.TransDocument == transDocument &&
                                                                                         transaction.TransSerial == transSerial &&
                                                                                         transaction.TransDocNumber == transDocNumber).OrderBy(ob => ob.SharingCostTypeID).ToList();
            }

            return myList;
        }

        public List<BuyTransactionDetail> GetBuyTransactionDetails(string transDocument, string transSerial, long transDocNumber, string itemID = "", long lineItemID = 0)
        {
            List<BuyTransactionDetail> myList = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                myList = dbContext.BuyTransactionDetails
                                  .Where(buyDetail => buyDetail.TransDocument == transDocument &&
                                                      buyDetail.TransSerial == transSerial &&
                                                      buyDetail.TransDocNumber == transDocNumber &&
                                                      (string.IsNullOrEmpty(itemID) || buyDetail.ItemID == itemID) &&
                                                      (lineItemID == 0 || buyDetail.LineItemID == lineItemID))
                                  .ToList();
            }

            return myList;
        }

        /// <summary>
        /// Returns all stock history rows written for one document, across every item and line.
        /// </summary>
        public List<StockHistory> GetStockHistories(string transDocument, string transSerial, long transDocNumber)
        {
            List<StockHistory> myList = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                myList = dbContext.StockHistories
                                  .Where(sh => sh.TransDocument == transDocument &&
                                                sh.TransSerial == transSerial &&
                                                sh.TransDocNumber == transDocNumber)
                                  .ToList();
            }

            return myList;
        }

        /// <summary>
        /// Returns the name of one item in one language, or null when that pair has no row.
        /// </summary>
        public ItemName GetItemNames(string itemID, string languageID)
        {
            ItemName itemName = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                itemName = dbContext.ItemNames
                                  .Where(item => item.ItemID == itemID && item.LanguageID == languageID)
                                  .FirstOrDefault();
            }

            return itemName;
        }

        /// <summary>
        /// Batch form of the lookup above: Contains becomes an IN list, so IDs with no row in the
        /// language simply yield no entry and the result can be shorter than itemIDs.
        /// </summary>
        public List<ItemName> GetItemNames(List<string> itemIDs, string languageID)
        {
            List<ItemName> itemNames = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                itemNames = dbContext.ItemNames
                                  .Where(item => itemIDs.Contains(item.ItemID) && item.LanguageID == languageID)
                                  .ToList();
            }

            return itemNames;
        }

        /// <summary>
        /// Builds the query step by step so each filter is added only when its argument asks for
        /// it. For example GenerateSharingCostsForMissingItems passes "" and false, so only the
        /// supplier filter applies there, and with a supplier of 0 every rule is returned.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_Item> GetUXSDBuySharingCostItem(string itemID, double supplierID, DateTime currentDate, bool isNewDocument)
        {
            List<UX_SD_Buy_SharingCost_Item> myList = null;
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                IQueryable<UX_SD_Buy_SharingCost_Item> myquery = dbContext.UX_SD_Buy_SharingCost_Item.AsQueryable();

                if (!string.IsNullOrEmpty(itemID))
                {
                    // With an item given, rules also need a non-empty ItemID and a non-empty cost
                    // item ID, so rules lacking the cost item are never offered for a line.
                    myquery = myquery.Where(x => !string.IsNullOrEmpty(x.ItemID) && !string.IsNullOrEmpty(x.SharingCostTypeIDItemID) && x.ItemID == itemID);

                }

                if (isNewDocument)
                {
                    // The validity window is applied only for new documents and is inclusive at
                    // both ends: a date equal to DateStart or DateEnd still matches.
                    myquery = myquery.Where(x => currentDate >= x.DateStart.Value && currentDate <= x.DateEnd.Value);
                }

                if (supplierID != 0)
                {
                    myquery = myquery.Where(x => x.SupplierID == supplierID);
                }

                myList = myquery.ToList();


            }

            return myList;
        }
        /// <summary>
        /// Upsert keyed on document code, serial, number and ItemID. A new row is added as given;
        /// an existing row only has its Memo replaced. When a row already exists the incoming Memo
        /// must not be null, since its Length is read.
        /// </summary>
        public void AddUXSDBuySharingCostBuyTransactionInfoLine(UX_SD_Buy_SharingCost_BuyTransaction_Info_Line uX_SD_Buy_SharingCost_BuyTransaction_Info_Line)
        {
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                var getExistentUXSDBuySharingCostBuyTransactionInfoLine = dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Line
                                                                                    .Where(fod => fod.TransSerial == uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.TransSerial &&
                                                                                                  fod.TransDocument == uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.TransDocument &&
                                                                                                  fod.TransDocNumber == uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.TransDocNumber &&
                                                                                                  fod.ItemID == uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.ItemID)
                                                                        .FirstOrDefault();

                if (getExistentUXSDBuySharingCostBuyTransactionInfoLine == null)
                {
                    dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Line.Add(uX_SD_Buy_SharingCost_BuyTransaction_Info_Line);
                }
                else
                {

                    // Keeps at most the first 499 characters; for example a 620-character memo is
                    // stored as its first 499, while a 300-character memo is stored whole.
                    getExistentUXSDBuySharingCostBuyTransactionInfoLine.Memo = uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.Memo.Length > 499 ? uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.Memo.Substring(0, 499) : uX_SD_Buy_SharingCost_BuyTransaction_Info_Line.Memo;

                }


                // One SaveChanges commits either the insert or the memo change.
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Upsert keyed on the document alone, so each document holds at most one total row. An
        /// update copies Observations as given and Memo cut to 499 characters.
        /// </summary>
        public void AddUXSDBuySharingCostBuyTransactionInfoTotal(UX_SD_Buy_SharingCost_BuyTransaction_Info_Total uX_SD_Buy_SharingCost_BuyTransaction_Info_Total)
        {
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                var getExistentUXSDBuySharingCostBuyTransactionInfoTotal = dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Total
                                                                                    .Where(fod => fod.TransSerial == uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.TransSerial &&
                                                                                                  fod.TransDocument == uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.TransDocument &&
                                                                                                  fod.TransDocNumber == uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.TransDocNumber)
                                                                        .FirstOrDefault();

                if (getExistentUXSDBuySharingCostBuyTransactionInfoTotal == null)
                {
                    dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Total.Add(uX_SD_Buy_SharingCost_BuyTransaction_Info_Total);
                }
                else
                {
                    getExistentUXSDBuySharingCostBuyTransactionInfoTotal.Memo = uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.Memo.Length > 499 ? uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.Memo.Substring(0, 499) : uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.Memo;
                    getExistentUXSDBuySharingCostBuyTransactionInfoTotal.Observations = uX_SD_Buy_SharingCost_BuyTransaction_Info_Total.Observations;
                }

                dbContext.SaveChanges();
            }
        }
        /// <summary>
        /// Upsert keyed on the document plus the cost type ID, so each type has one info row per
        /// document; an update touches only Memo.
        /// </summary>
        public void AddUXSDBuySharingCostBuyTransactionInfoType(UX_SD_Buy_SharingCost_BuyTransaction_Info_Type uX_SD_Buy_SharingCost_BuyTransaction_Info_Type)
        {
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                var getExistentUXSDBuySharingCostBuyTransactionInfoType = dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Type
                                                                                    .Where(fod => fod.TransSerial == uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.TransSerial &&
                                                                                                  fod.TransDocument == uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.TransDocument &&
                                                                                                  fod.TransDocNumber == uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.TransDocNumber &&
                                                                                                  fod.SharingCostTypeID == uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.SharingCostTypeID)
                                                                        .FirstOrDefault();

                if (getExistentUXSDBuySharingCostBuyTransactionInfoType == null)
                {
                    dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Type.Add(uX_SD_Buy_SharingCost_BuyTransaction_Info_Type);
                }
                else
                {
                    getExistentUXSDBuySharingCostBuyTransactionInfoType.Memo = uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.Memo.Length > 499 ? uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.Memo.Substring(0, 499) : uX_SD_Buy_SharingCost_BuyTransaction_Info_Type.Memo;
                }

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns all per-item info rows of one document; empty when none exist.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> GetUXSDBuySharingCostBuyTransactionInfoLine(string transDocument, string transSerial, long transDocNumber)
        {

            List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> myList = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {

                myList = dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Line.Where(fod => fod.TransSerial == transSerial && fod.TransDocument == transDocument && fod.TransDocNumber == transDocNumber).ToList();
            }

            return myList;
        }

        /// <summary>
        /// Returns the document's single total info row, or null when none has been written.
        /// </summary>
        public UX_SD_Buy_SharingCost_BuyTransaction_Info_Total GetUXSDBuySharingCostBuyTransactionInfoTotal(string transDocument, string transSerial, long transDocNumber)
        {
            UX_SD_Buy_SharingCost_BuyTransaction_Info_Total myItem = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {

                myItem = dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Total.Where(fod => fod.TransSerial == transSerial && fod.TransDocument == transDocument && fod.TransDocNumber == transDocNumber).FirstOrDefault();
            }

            return myItem;
        }

        /// <summary>
        /// Returns the per-type info rows of one document, one per cost type written.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Type> GetUXSDBuySharingCostBuyTransactionInfoType(string transDocument, string transSerial, long transDocNumber)
        {
            List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Type> myList = null;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {

                myList = dbContext.UX_SD_Buy_SharingCost_BuyTransaction_Info_Type.Where(fod => fod.TransSerial == transSerial && fod.TransDocument == transDocument && fod.TransDocNumber == transDocNumber).ToList();
            }

            return myList;
        }
        /// <summary>
        /// Upserts each given cost row on its full key (document, item, line, sub-line and cost
        /// type), then rebuilds the already linked cost document from the same list. A null list
        /// does nothing at all. The rows are expected to belong to one document and to have a
        /// linked cost document.
        /// </summary>
        public void UpdateUXSDBuySharingCostBuyTransaction(List<UX_SD_Buy_SharingCost_BuyTransaction> uX_SD_Buy_SharingCost_BuyTransaction)
        {
            string transDocument = string.Empty;
            string transSerial = string.Empty;
            // Placeholder key values, replaced by the loop before they are read.
            double transDocNumber = -1;

            if (uX_SD_Buy_SharingCost_BuyTransaction != null)
            {
                using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
                {
                    uX_SD_Buy_SharingCost_BuyTransaction.ForEach(fe =>
                    {
                        // The key is overwritten on every iteration, so the last row's document
                        // key is the one used to find the cost document afterwards.
                        transDocument = fe.TransDocument;
                        transSerial = fe.TransSerial;
                        transDocNumber = fe.TransDocNumber;

                        var getExistentUXSDBuySharingCostBuyTransaction = dbContext.UX_SD_Buy_SharingCost_BuyTransaction
                                                                                   .Where(fod => fod.TransSerial == fe.TransSerial &&
                                                                                                 fod.TransDocument == fe.TransDocument &&
                                                                                                 fod.TransDocNumber == fe.TransDocNumber &&
                                                                                                 fod.ItemID == fe.ItemID &&
                                                                                                 fod.LineItemID == fe.LineItemID &&
                                                                                                 fod.LineItemSubID == fe.LineItemSubID &&
                                                                                                 fod.SharingCostTypeID == fe.SharingCostTypeID)
                                                                                   .FirstOrDefault();
                        if (getExistentUXSDBuySharingCostBuyTransaction == null)
                        {
                            dbContext.UX_SD_Buy_SharingCost_BuyTransaction
                                     .Add(fe);
                        }
                        else
                        {
                            // Only the three amount fields are copied onto a stored row; its other
                            // columns, including any cost-document link, are kept.
                            getExistentUXSDBuySharingCostBuyTransaction.SharingCostValue = fe.SharingCostValue;
                            getExistentUXSDBuySharingCostBuyTransaction.SharingCostPercentage = fe.SharingCostPercentage;
                            getExistentUXSDBuySharingCostBuyTransaction.SharingCostFinal = fe.SharingCostFinal;
                        }
                    });

                    // One SaveChanges commits every insert and update of the loop together.
                    dbContext.SaveChanges();
                }

                //Update SharingCosts ItemTransaction
                var sharingCostDocument = GetUX_SD_Buy_SharingCost_BuyTransactionDocumentDestination(transDocument, transSerial, transDocNumber);

                // The stored link is returned as (document, serial, number) while the provider
                // takes the serial first, hence Item2 before Item1. A null number converts to 0.
                var sharingCostsDocumentObject = SmartApp.Engine.DSOCache.ItemTransactionProvider.GetItemTransaction(DocumentTypeEnum.dcTypePurchase, sharingCostDocument.Item2, sharingCostDocument.Item1, Convert.ToDouble(sharingCostDocument.Item3));

                // The full incoming list is passed, so the cost document is rebuilt from these
                // rows rather than patched.
                UpdateSharingCostsDocument(sharingCostsDocumentObject, uX_SD_Buy_SharingCost_BuyTransaction);
            }
        }

        /// <summary>
        /// Merges every cost rule in myList into the in-memory rows for one purchase detail line.
        /// The base price is the line total with or without tax, matching the document's tax mode.
        /// Existing rows are matched on the rule's ItemID, the detail's LineItemID and the cost
        /// type, without the sub-line. New rows carry no document key yet; SaveSharingCosts fills
        /// it in. Any exception is logged with the item and rethrown.
        /// </summary>
        public void CalculateSharingCosts(ItemTransactionDetail item, bool transactionTaxIncluded, List<UX_SD_Buy_SharingCost_Item> myList, List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions)
        {
            try
            {
                SmartApp.Logger.Info($"SharingCosts: Start | Item={item.ItemID} | LineID={item.LineItemID} | SubID={item.LineItemSubID} | TaxIncluded={transactionTaxIncluded} | PriceToUse={(transactionTaxIncluded ? item.TotalTaxIncludedAmount : item.TotalAmount)} | IncomingCostLines={myList?.Count}");

                // For a line with TotalAmount 200 and TotalTaxIncludedAmount 246, a tax-included
                // document bases percentages on 246 and the others on 200.
                double priceToUse = transactionTaxIncluded ? item.TotalTaxIncludedAmount : item.TotalAmount;

                myList.ForEach(line =>
                {
                    SmartApp.Logger.Info($"SharingCosts: Processing line | Item={line.ItemID} | TypeID={line.SharingCostTypeID} | Value={line.SharingCostValue} | %={line.SharingCostPercentage}");

                    // Since the sub-line is not compared, every row of this line and type is found
                    // here, and all of them are updated together below.
                    var existing = MyListUXSDBuySharingCostBuyTransactions.Where(x =>
                                       x.ItemID == line.ItemID &&
                                       x.LineItemID == Convert.ToInt64(item.LineItemID) &&
                                       x.SharingCostTypeID == line.SharingCostTypeID
                                    ).ToList();

                    if (existing.Count == 0)
                    {
                        // A positive fixed value wins; otherwise the percentage applies to the
                        // line price. For example a value of 12 gives 12 whatever the price, while
                        // a null value with 5 percent on a price of 200 gives 5 / 100 × 200 = 10.
                        // A null percentage converts to 0 and gives 0.
                        var finalValue = (line.SharingCostValue == null || line.SharingCostValue <= 0)
                            ? (decimal?)(Convert.ToDecimal(line.SharingCostPercentage) / 100 * Convert.ToDecimal(priceToUse))
                            : line.SharingCostValue;

                        // The row takes the detail's line and sub-line IDs and the rule's cost
                        // type and cost item; it also keeps the rule's type object so the type is
                        // reachable before the row is saved.
                        MyListUXSDBuySharingCostBuyTransactions.Add(new UX_SD_Buy_SharingCost_BuyTransaction
                        {
                            ItemID = line.ItemID,
                            LineItemID = Convert.ToInt64(item.LineItemID),
                            LineItemSubID = Convert.ToInt16(item.LineItemSubID),
                            SharingCostTypeID = line.SharingCostTypeID,
                            SharingCostValue = line.SharingCostValue,
                            SharingCostPercentage = line.SharingCostPercentage,
                            SharingCostTypeIDItemID = line.SharingCostTypeIDItemID,
                            SharingCostFinal = finalValue,
                            UX_SD_Buy_SharingCost_Type = line.UX_SD_Buy_SharingCost_Type
                        });

                        SmartApp.Logger.Info($"SharingCosts: Added new cost line | Item={item.ItemID} | LineID={item.LineItemID} | Type={line.SharingCostTypeID} | Final={finalValue}");
                    }
                    else
                    {
                        // The same formula as for a new row, so a changed rule or a changed line
                        // price is recomputed on every call.
                        var finalValue = (line.SharingCostValue == null || line.SharingCostValue <= 0)
                            ? (decimal?)(Convert.ToDecimal(line.SharingCostPercentage) / 100 * Convert.ToDecimal(priceToUse))
                            : line.SharingCostValue;

                        // Value and percentage are copied from the rule too, so the stored row
                        // reflects the rule as it is now.
                        existing.ForEach(y =>
                        {
                            y.SharingCostValue = line.SharingCostValue;
                            y.SharingCostPercentage = line.SharingCostPercentage;
                            y.SharingCostFinal = finalValue;
                        });

                        SmartApp.Logger.Info($"SharingCosts: Updated existing cost line | Item={item.ItemID} | LineID={item.LineItemID} | Type={line.SharingCostTypeID} | Final={finalValue}");
                    }
                });

                SmartApp.Logger.Info($"SharingCosts: Finished | Item={item.ItemID} | TotalLinesNow={MyListUXSDBuySharingCostBuyTransactions.Count}");
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"SharingCosts ERROR | Item={item.ItemID} | Msg={ex.Message}");
                // The bare throw rethrows the original exception with its stack, leaving the
                // caller to handle it after logging.
                throw;
            }
        }



        /// <summary>
        /// Writes the calculated costs in three passes on one context. The first pass sets
        /// TotalOtherCostsAmount on the stock history rows of each line. The second puts the grand
        /// total on the in-memory transaction and on the stored buy header. The third stamps the
        /// document key onto each cost row and upserts it. Every row's SharingCostFinal must be
        /// set, because it is cast from a nullable decimal.
        /// </summary>
        public void SaveSharingCosts(ItemTransaction transaction, List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions)
        {
            SmartApp.Logger.Info("SaveSharingCosts started.");

            double totalOtherCostAmount = 0;
            bool firstItemTime = true;
            long lastItemID = 0;
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                SmartApp.Logger.Info("Processing each SharingCost transaction...");

                MyListUXSDBuySharingCostBuyTransactions.ForEach(x =>
                {
                    // Finds the original detail line of the cost row; when no detail matches,
                    // priceToUse below falls back to 0.
                    var originalTransactionLine = transaction.Details.Cast<ItemTransactionDetail>().ToList().Where(y => y.ItemID == x.ItemID && y.LineItemID == x.LineItemID).FirstOrDefault();
                    firstItemTime = lastItemID != x.LineItemID;
                    lastItemID = x.LineItemID;
                    double priceToUse = originalTransactionLine == null ? 0 : transaction.TransactionTaxIncluded ? originalTransactionLine.TotalTaxIncludedAmount : originalTransactionLine.TotalAmount;

                    SmartApp.Logger.Info($"ItemID: {x.ItemID}, LineItemID: {x.LineItemID}, PriceToUse: {priceToUse}, SharingCostFinal: {x.SharingCostFinal}");

                    dbContext.StockHistories
                             .Where(sh => sh.TransDocument == transaction.TransDocument &&
                                          sh.TransSerial == transaction.TransSerial &&
                                          sh.TransDocNumber == transaction.TransDocNumber &&
                                          sh.ItemID == x.ItemID &&
                                          sh.LineItemID == x.LineItemID)
                             .ToList()
                             .ForEach(line =>
                             {
                                 // The first row of a run replaces any amount left by an earlier
                                 // save, so repeated saves do not pile up; later rows of the run
                                 // add to it.
                                 if (firstItemTime)
                                     line.TotalOtherCostsAmount = (double)x.SharingCostFinal;
                                 else
                                     line.TotalOtherCostsAmount += (double)x.SharingCostFinal;

                                 SmartApp.Logger.Info($"Updated StockHistory: ItemID {line.ItemID}, New TotalOtherCostsAmount: {line.TotalOtherCostsAmount}");

                                 // Changes are saved after each history row rather than once at
                                 // the end.
                                 dbContext.SaveChanges();
                             });
                    // The grand total adds every row whatever its line; for the three rows above
                    // it is 10 + 5 + 3 = 18.
                    totalOtherCostAmount += (double)x.SharingCostFinal;
                });


                // The total is set on the in-memory transaction as well as on the stored header
                // rows, so both agree after this call.
                transaction.TotalOtherCostAmount = totalOtherCostAmount;
                SmartApp.Logger.Info($"TotalOtherCostAmount for transaction updated: {totalOtherCostAmount}");

                dbContext.BuyTransactions.Where(x => x.TransDocument == transaction.TransDocument && x.TransSerial == transaction.TransSerial && x.TransDocNumber == transaction.TransDocNumber).ToList().ForEach(line =>
                {
                    line.TotalOtherCostAmount = totalOtherCostAmount;
                    dbContext.SaveChanges();
                });

                SmartApp.Logger.Info("Processing SharingCost_BuyTransaction records...");

                MyListUXSDBuySharingCostBuyTransactions.ForEach(x =>
                {
                    // Rows built by CalculateSharingCosts have no document key until here; the
                    // number is converted to long to fit the row's key type.
                    x.TransDocument = transaction.TransDocument;
                    x.TransSerial = transaction.TransSerial;
                    x.TransDocNumber = Convert.ToInt64(transaction.TransDocNumber);
                    // The type is reloaded through this context so the row refers to the type row
                    // this context knows, rather than an object loaded elsewhere.
                    x.UX_SD_Buy_SharingCost_Type = dbContext.UX_SD_Buy_SharingCost_Type.Where(w => w.id == x.SharingCostTypeID).FirstOrDefault();

                    // Matching here ignores the sub-line, unlike the upsert in
                    // UpdateUXSDBuySharingCostBuyTransaction, so one incoming row updates every
                    // stored sub-line of that line and type.
                    var existing = dbContext.UX_SD_Buy_SharingCost_BuyTransaction
                       .Where(y =>
                              y.TransDocument == x.TransDocument &&
                              y.TransSerial == x.TransSerial &&
                              y.TransDocNumber == x.TransDocNumber &&
                              y.ItemID == x.ItemID &&
                              y.LineItemID == x.LineItemID &&
                              y.SharingCostTypeID == x.SharingCostTypeID)
                        .ToList();

                    // A row with no stored match is added as is, carrying the key stamped above.
                    if (existing.Count == 0)
                    {
                        SmartApp.Logger.Info($"Inserting new SharingCost record for ItemID {x.ItemID}, LineItemID {x.LineItemID}");
                        dbContext.UX_SD_Buy_SharingCost_BuyTransaction.Add(x);
                    }
                    else
                    {
                        existing.Where(y =>
                               y.TransDocument == x.TransDocument &&
                               y.TransSerial == x.TransSerial &&
                               y.TransDocNumber == x.TransDocNumber &&
                               y.ItemID == x.ItemID &&
                               y.LineItemID == x.LineItemID &&
                               y.SharingCostTypeID == x.SharingCostTypeID)
                        .ToList()
                        .ForEach(line =>
                        {
                            line.SharingCostValue = x.SharingCostValue;
                            line.SharingCostPercentage = x.SharingCostPercentage;
                            line.SharingCostFinal = x.SharingCostFinal;
                        });
                    }


                    // Each row is committed before the next is processed, so an error part way
                    // through leaves the earlier rows saved.
                    dbContext.SaveChanges();
                });
            }

            SmartApp.Logger.Info("SaveSharingCosts completed.");
        }


        /// <summary>
        /// Chooses between two paths by the destination number. A nonzero number loads that
        /// existing cost document and rebuilds its lines. A zero number clones the original
        /// purchase as a new document under the destination code and serial, with number 0, and
        /// posts it. Any exception becomes an InternalServerError response whose Data holds the
        /// message, inner message and stack trace, and is logged.
        /// </summary>
        public SmartResponse CreateSharingCostsDocument(ItemTransaction transaction, List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions, string transDocumentDestination, string transSerialDestination, double TransDocNumberDestination = 0)
        {
            var response = new SmartResponse();

            try
            {
                ItemTransaction objectItemTransaction = null;

                if (TransDocNumberDestination != 0)
                {
                    //Update
                    objectItemTransaction = SmartApp.Engine.DSOCache.ItemTransactionProvider.GetItemTransaction(DocumentTypeEnum.dcTypePurchase, transSerialDestination, transDocumentDestination, TransDocNumberDestination);

                    response = UpdateSharingCostsDocument(objectItemTransaction, MyListUXSDBuySharingCostBuyTransactions);
                }
                else
                {
                    //INSERT
                    objectItemTransaction = transaction.Clone();
                    // The clone takes its creation date and system entry date from the provider's
                    // latest values instead of keeping the original document's.
                    objectItemTransaction.CreateDate = SmartApp.Engine
                        .DSOCache.ItemTransactionProvider.GetTransactionLastCreateDate(DocumentTypeEnum.dcTypePurchase, -1);
                    objectItemTransaction.SystemEntryDate = SmartApp.Engine.DSOCache.ItemTransactionProvider.GetLastSystemEntryDate();
                    objectItemTransaction.TransDocument = transDocumentDestination;
                    objectItemTransaction.TransSerial = transSerialDestination;
                    objectItemTransaction.TransDocNumber = TransDocNumberDestination;
                    // References the source document as "code serial/number", for example a source
                    // with code FC, serial A and number 15 gives "FC A/15".
                    objectItemTransaction.ContractReferenceNumber = string.Format("{0} {1}/{2}", transaction.TransDocument, transaction.TransSerial, transaction.TransDocNumber);
                    // The cloned ledger accounts and detail lines are replaced by empty lists, so
                    // the new document holds only the cost lines added by
                    // InsertSharingCostsDocument.
                    objectItemTransaction.LedgerAccount = new LedgerAccountListClass();
                    objectItemTransaction.Details = new ItemTransactionDetailListClass();
                    response = InsertSharingCostsDocument(transaction, MyListUXSDBuySharingCostBuyTransactions, objectItemTransaction);
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"ExtensibilityHelper.CreateSharingCostsDocument error. Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                response = new SmartResponse { Status = HttpStatusCode.InternalServerError, Data = errorMessage };
                SmartApp.Logger.Error(errorMessage);
            }

            return response;
        }

        /// <summary>
        /// Sets to zero every public writable property whose name contains "Discount" or "Total" in
        /// any letter case and whose type is int, double, float, decimal, long, short or byte. For
        /// example TotalAmount and LineDiscountValue are zeroed, while a nullable double or a
        /// string named TotalText is left alone. A null object returns at once.
        /// </summary>
        public static void SetDiscountOrTotalToZero(object obj)
        {
            if (obj == null) return;

            PropertyInfo[] properties = obj.GetType().GetProperties();

            foreach (var property in properties)
            {
                if ((property.Name.IndexOf("Discount", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (property.Name.IndexOf("Total", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    if (property.CanWrite)
                    {
                        var type = property.PropertyType;

                        if (type == typeof(int) || type == typeof(double) || type == typeof(float) ||
                            type == typeof(decimal) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
                        {
                            // Assign 0 by invoking the property's set method
                            property.SetValue(obj, Activator.CreateInstance(type));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a SQL string literal, for example
        /// O'Neil becomes O''Neil; null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds an existing cost document from the cost rows. Its lines are replaced by one
        /// line per cost type and cost item, its totals and discounts are cleared, and it is posted
        /// without validation. On success the link rows from the cost document to the original
        /// lines are deleted and written again, and the link key is stamped on unlinked cost rows.
        /// The difference check runs whether or not the post succeeded. The list must be non-empty
        /// and taxable group 4 must exist, because the first row's key is read and the nullable
        /// group ID is cast to short.
        /// </summary>
        private SmartResponse UpdateSharingCostsDocument(ItemTransaction sharingCostsDocument, List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions)
        {
            SmartApp.Logger.Info("UpdateSharingCostsDocument started");

            short taxableGroupID = (short)SmartApp.Engine.DSOCache.TaxesProvider.GetTaxableGroup(4)?.TaxableGroupID;
            // The key read here belongs to the original purchase document the costs are spread
            // over, not to the cost document being rebuilt.
            string transDocument = MyListUXSDBuySharingCostBuyTransactions.FirstOrDefault().TransDocument;
            string transSerial = MyListUXSDBuySharingCostBuyTransactions.FirstOrDefault().TransSerial;
            long transDocNumber = MyListUXSDBuySharingCostBuyTransactions.FirstOrDefault().TransDocNumber;

            SmartApp.Logger.Info($"Target document: {transDocument} / {transSerial} / {transDocNumber}");

            // Cost lines are priced without tax, and the old links and lines are dropped before
            // the new lines are added.
            sharingCostsDocument.TransactionTaxIncluded = false;
            sharingCostsDocument.BuyShareOtherCostList = null;
            sharingCostsDocument.Details = new ItemTransactionDetailListClass();

            SmartApp.Logger.Info("Logging each item in MyListUXSDBuySharingCostBuyTransactions...");
            foreach (var item in MyListUXSDBuySharingCostBuyTransactions)
            {
                SmartApp.Logger.Info($"Item - SharingCostTypeID: {item.SharingCostTypeID}, " +
                         $"SharingCostTypeIDItemID: {item.SharingCostTypeIDItemID}, " +
                         $"SharingCostFinal: {item.SharingCostFinal}, " +
                         $"TransDocument: {item.TransDocument}, TransSerial: {item.TransSerial}, " +
                         $"TransDocNumber: {item.TransDocNumber}");
            }

            // Rows of the same cost type and cost item merge into one document line holding their
            // summed final value. For example (typeA, itemX, 10), (typeA, itemX, 5) and (typeB,
            // itemY, 3) give two lines: itemX at 15 and itemY at 3. Null finals are skipped by
            // Sum, and a group of nulls sums to 0.
            MyListUXSDBuySharingCostBuyTransactions.GroupBy(gp => new
            {
                gp.SharingCostTypeID,
                gp.SharingCostTypeIDItemID
            })
            .Select(s => new
            {
                s.Key.SharingCostTypeID,
                s.Key.SharingCostTypeIDItemID,
                SharingCostFinal = s.Sum(sum => sum.SharingCostFinal)
            })
            .ToList()

            .ForEach(fe =>
            {
                SmartApp.Logger.Info($"Processing group: TypeID={fe.SharingCostTypeID}, ItemID={fe.SharingCostTypeIDItemID}, TotalCost={fe.SharingCostFinal}");

                // Each line has quantity 1, so its unit price is the whole group cost, rounded to
                // 2 decimals, for example 15.004 becomes 15.
                var shCost = new ItemTransactionDetailClass
                {
                    ItemID = fe.SharingCostTypeIDItemID,
                    Quantity = 1,
                    Description = "",
                    UnitPrice = Math.Round((double)fe.SharingCostFinal, 2),
                    TaxableGroupID = taxableGroupID
                };
                using (var db = new DatabaseConnection(SmartApp._connectionString))
                {
                    int idColumnCostSharingType = Convert.ToInt32(fe.SharingCostTypeID);

                    // The line description is the cost type's desig, or null when the type ID has
                    // no row.
                    shCost.Description = db.UX_SD_Buy_SharingCost_Type
                                       .FirstOrDefault(fod => fod.id == idColumnCostSharingType)?.desig;
                }
                shCost.UnitPrice = Math.Round((double)fe.SharingCostFinal, 2);

                sharingCostsDocument.Details.Add(shCost);
            });

            // The header totals from the loaded document are cleared, and SetDiscountOrTotalToZero
            // then clears every other numeric Total or Discount property before posting.
            sharingCostsDocument.TotalAmount = 0;
            sharingCostsDocument.TotalGrossAmount = 0;
            sharingCostsDocument.TotalFreightAmount = 0;
            sharingCostsDocument.TotalFreightAmountWithTax = 0;
            sharingCostsDocument.TotalNetAmount = 0;
            sharingCostsDocument.TotalOtherCostAmount = 0;
            sharingCostsDocument.TotalTransactionAmount = 0;
            sharingCostsDocument.TotalAdjustmentAmount = 0;

            SmartApp.Logger.Info("Posting updated sharingCostsDocument...");
            SetDiscountOrTotalToZero(sharingCostsDocument);
            var itemTransactionController = new ItemTransactionController(SmartApp);
            // The document is serialized with the engine's serializer and posted with validateData
            // false; the insert path posts with validateData true.
            var response = itemTransactionController.Post(JObject.FromObject(sharingCostsDocument, SmartApp.Engine.Serializer), validateData: false, lastTryPost: false);

            if (response.Status == HttpStatusCode.OK)
            {
                SmartApp.Logger.Info("Document posted successfully. Retrieving updated document...");

                // The saved document is fetched again by the key returned in the response, so the
                // links below are attached to the stored version.
                var fetchedDoc = (ItemTransaction)SmartApp.Engine.DSOCache.ItemTransactionProvider
                    .GetItemTransaction(sharingCostsDocument.TransDocType, response.Data.TransSerial, response.Data.TransDocument, response.Data.TransDocNumber, true);

                SmartApp.Logger.Info("Clean BuyShareOtherCostsDetails before updating with new info...");

                // Removes every existing link row for the original document, so the rebuilt links
                // replace the old ones instead of adding to them.
                string sql = $@"delete from BuyShareOtherCostsDetails 
                                where  (   ShareTransDocument = '{EscapeSqlValue(transDocument)}' and 
                                        ShareTransSerial = '{EscapeSqlValue(transSerial)}' and 
                                        ShareTransDocNumber = '{transDocNumber}' );";
                SmartApp.SageControllers.Query.DynamicSqlQueryV2(sql, 15);

                SmartApp.Logger.Info("Creating and associating SimpleDocument...");

                var MyDetailItems = new SimpleDocumentListClass();
                SimpleItemDetail itemDetail = null;
                var objDocument = new SimpleDocumentClass();

                // The link document names the original purchase, while its total comes from the
                // freshly fetched cost document.
                objDocument.TransSerial = transSerial;
                objDocument.TransDocument = transDocument;
                objDocument.TransDocNumber = transDocNumber;
                objDocument.TotalTransactionAmount = fetchedDoc.TotalTransactionAmount;


                SmartApp.Logger.Info("Building sharing cost links to original document...");

                // One link detail is written per cost row, not per group, so each original line
                // keeps its own share; a null final becomes a unit price of 0.
                MyListUXSDBuySharingCostBuyTransactions.ForEach((fe) =>
                {
                    SmartApp.Logger.Info($"Creating SimpleItemDetail for LineItemID={fe.LineItemID}, ItemID={fe.ItemID}, SharingCostFinal={fe.SharingCostFinal?.ToString() ?? "null"}");

                    itemDetail = new SimpleItemDetailClass();

                    itemDetail.DestinationTransSerial = transSerial;
                    itemDetail.DestinationTransDocument = transDocument;
                    itemDetail.DestinationTransDocNumber = transDocNumber;
                    itemDetail.DestinationLineItemID = fe.LineItemID;
                    itemDetail.ItemID = fe.ItemID;

                    itemDetail.UnitPrice = (double)(fe.SharingCostFinal ?? 0);
                    itemDetail.Quantity = 1;

                    SmartApp.Logger.Info($"Assigned values: DestSerial={itemDetail.DestinationTransSerial}, DestDoc={itemDetail.DestinationTransDocument}, DestDocNumber={itemDetail.DestinationTransDocNumber}, DestLineItemID={itemDetail.DestinationLineItemID}, ItemID={itemDetail.ItemID}, UnitPrice={itemDetail.UnitPrice}, Qty={itemDetail.Quantity}");

                    itemDetail.ItemSearchKey = itemDetail.DestinationTransSerial + "|"
                                             + itemDetail.DestinationTransDocument + "|"
                                             + itemDetail.DestinationTransDocNumber.ToString() + "|"
                                             + Convert.ToString(itemDetail.DestinationLineItemID) + "|"
                                             + itemDetail.ItemID + "|"
                                             + itemDetail.Color.ColorID.ToString() + "|"
                                             + itemDetail.Size.SizeID.ToString();

                    SmartApp.Logger.Info("Generated ItemSearchKey: " + itemDetail.ItemSearchKey);

                    objDocument.Details.Add(itemDetail, false);
                    SmartApp.Logger.Info($"SimpleItemDetail added to objDocument.Details. Current count: {objDocument.Details.Count}");
                });

                MyDetailItems.Add(objDocument);
                // The fetched document is saved with the new link list, which writes the links
                // removed by the delete above.
                fetchedDoc.BuyShareOtherCostList = MyDetailItems;

                SmartApp.Logger.Info("Saving updated document with linked sharing costs...");
                SmartApp.Engine.DSOCache.ItemTransactionProvider.Save(fetchedDoc, false, false);

                // Stamps the cost-document key only on rows not yet linked: those whose three link
                // columns are all null, or hold empty strings with number -1. Rows already
                // pointing at a cost document keep their link.
                sql = $@"update UX_SD_Buy_SharingCost_BuyTransaction set 
                               TransDocumentSharingCost = '{EscapeSqlValue(sharingCostsDocument.TransDocument)}', 
                               TransSerialSharingCost = '{EscapeSqlValue(sharingCostsDocument.TransSerial)}',
                               TransDocNumberSharingCost = '{sharingCostsDocument.TransDocNumber}' 
                               where  (   TransDocument = '{EscapeSqlValue(transDocument)}' and 
                               TransSerial = '{EscapeSqlValue(transSerial)}' and 
                               TransDocNumber = '{transDocNumber}' ) and (
	                            (
		                            TransDocumentSharingCost is null and TransSerialSharingCost is null and TransDocNumberSharingCost is null
	                            )
	                            or
	                            (
		                            TransDocumentSharingCost = '' and TransSerialSharingCost = '' and TransDocNumberSharingCost = -1
	                            )
                            )";
                SmartApp.SageControllers.Query.DynamicSqlQueryV2(sql, 15);
                SmartApp.Logger.Info("Database update complete");
            }
            else
            {
                // A failed post is only logged; the response with its status is still returned to
                // the caller.
                SmartApp.Logger.Info($"Failed to update sharingCostsDocument. Status: {response.Status}");
            }

            //Warn about the difference between the original document and the sharing costs
            vw_UX_SD_Buy_SharingCost_BuyTransaction_Differences(transDocument, transSerial, transDocNumber);


            SmartApp.Logger.Info("UpdateSharingCostsDocument finished");
            return response;
        }
        /// <summary>
        /// Posts a new cost document built from the cloned header, with one quantity-1 line per
        /// cost type and cost item holding the summed final value, unrounded. On success it fetches
        /// the created document, links it to each original line, saves it and records its key on
        /// every cost row of the original document. The difference check runs whether or not the
        /// post succeeded.
        /// </summary>
        private SmartResponse InsertSharingCostsDocument(ItemTransaction transaction, List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions, ItemTransaction sharingCostsDocument)
        {
            SmartApp.Logger.Info("InsertSharingCostsDocument started");

            // Taxable group 4 must exist, since its nullable ID is cast to short.
            short taxableGroupID = (short)SmartApp.Engine.DSOCache.TaxesProvider.GetTaxableGroup(4)?.TaxableGroupID;

            SmartApp.Logger.Info("Logging each item in MyListUXSDBuySharingCostBuyTransactions...");
            foreach (var item in MyListUXSDBuySharingCostBuyTransactions)
            {
                SmartApp.Logger.Info($"Item - SharingCostTypeID: {item.SharingCostTypeID}, " +
                         $"SharingCostTypeIDItemID: {item.SharingCostTypeIDItemID}, " +
                         $"SharingCostFinal: {item.SharingCostFinal}, " +
                         $"TransDocument: {item.TransDocument}, TransSerial: {item.TransSerial}, " +
                         $"TransDocNumber: {item.TransDocNumber}");
            }

            MyListUXSDBuySharingCostBuyTransactions.GroupBy(gp => new
            {
                gp.SharingCostTypeID,
                gp.SharingCostTypeIDItemID
            })
            .Select(s => new
            {
                s.Key.SharingCostTypeID,
                s.Key.SharingCostTypeIDItemID,
                SharingCostFinal = s.Sum(sum => sum.SharingCostFinal)
            })
            .ToList()

            .ForEach(fe =>
            {
                SmartApp.Logger.Info($"Processing group - SharingCostTypeID: {fe.SharingCostTypeID}, ItemID: {fe.SharingCostTypeIDItemID}, Final Cost: {fe.SharingCostFinal}");

                var shCost = new ItemTransactionDetailClass
                {
                    ItemID = fe.SharingCostTypeIDItemID,
                    Quantity = 1,
                    Description = "",
                    TaxableGroupID = taxableGroupID
                };
                using (var db = new DatabaseConnection(SmartApp._connectionString))
                {
                    int idColumnCostSharingType = Convert.ToInt32(fe.SharingCostTypeID);

                    shCost.Description = db.UX_SD_Buy_SharingCost_Type
                                       .FirstOrDefault(fod => fod.id == idColumnCostSharingType)?.desig;
                }
                // Set inside the loop, so the document is priced without tax whenever at least one
                // group exists.
                sharingCostsDocument.TransactionTaxIncluded = false;
                // A group whose finals are all null sums to 0, so the cast never sees null.
                shCost.UnitPrice = (double)fe.SharingCostFinal;

                sharingCostsDocument.Details.Add(shCost);
            });

            SmartApp.Logger.Info("Posting sharingCostsDocument...");
            var itemTransactionController = new ItemTransactionController(SmartApp);
            // Posted with validateData true, unlike the rebuild path.
            var response = itemTransactionController.Post(JObject.FromObject(sharingCostsDocument, SmartApp.Engine.Serializer), validateData: true, lastTryPost: false);

            if (response.Status == HttpStatusCode.OK)
            {
                SmartApp.Logger.Info("sharingCostsDocument posted successfully. Fetching created document...");

                // The created document is read back with the original purchase's document type and
                // the key returned by the post.
                ItemTransaction objectsharingCostsDocumentCreated = SmartApp.Engine.DSOCache.ItemTransactionProvider
                    .GetItemTransaction(transaction.TransDocType, response.Data.TransSerial, response.Data.TransDocument, response.Data.TransDocNumber, true);

                SmartApp.Logger.Info("Creating and associating SimpleDocument...");

                var MyDetailItems = new SimpleDocumentListClass();
                SimpleItemDetail itemDetail = null;
                var objDocument = new SimpleDocumentClass();

                // Unlike the rebuild path, the link document here takes the original key from the
                // transaction itself rather than from the first cost row.
                objDocument.TransSerial = transaction.TransSerial;
                objDocument.TransDocument = transaction.TransDocument;
                objDocument.TransDocNumber = transaction.TransDocNumber;
                objDocument.TotalTransactionAmount = objectsharingCostsDocumentCreated.TotalTransactionAmount;

                MyListUXSDBuySharingCostBuyTransactions.ForEach((fe) =>
                {
                    SmartApp.Logger.Info($"Creating SimpleItemDetail for LineItemID={fe.LineItemID}, ItemID={fe.ItemID}, SharingCostFinal={fe.SharingCostFinal?.ToString() ?? "null"}");

                    itemDetail = new SimpleItemDetailClass();

                    itemDetail.DestinationTransSerial = transaction.TransSerial;
                    itemDetail.DestinationTransDocument = transaction.TransDocument;
                    itemDetail.DestinationTransDocNumber = transaction.TransDocNumber;
                    itemDetail.DestinationLineItemID = fe.LineItemID;
                    itemDetail.ItemID = fe.ItemID;

                    itemDetail.UnitPrice = (double)(fe.SharingCostFinal ?? 0);
                    itemDetail.Quantity = 1;

                    SmartApp.Logger.Info($"Assigned values: DestSerial={itemDetail.DestinationTransSerial}, DestDoc={itemDetail.DestinationTransDocument}, DestDocNumber={itemDetail.DestinationTransDocNumber}, DestLineItemID={itemDetail.DestinationLineItemID}, ItemID={itemDetail.ItemID}, UnitPrice={itemDetail.UnitPrice}, Qty={itemDetail.Quantity}");

                    itemDetail.ItemSearchKey = itemDetail.DestinationTransSerial + "|"
                                             + itemDetail.DestinationTransDocument + "|"
                                             + itemDetail.DestinationTransDocNumber.ToString() + "|"
                                             + Convert.ToString(itemDetail.DestinationLineItemID) + "|"
                                             + itemDetail.ItemID + "|"
                                             + itemDetail.Color.ColorID.ToString() + "|"
                                             + itemDetail.Size.SizeID.ToString();
                    SmartApp.Logger.Info("Generated ItemSearchKey: " + itemDetail.ItemSearchKey);

                    objDocument.Details.Add(itemDetail, false);
                    SmartApp.Logger.Info($"SimpleItemDetail added to objDocument.Details. Current count: {objDocument.Details.Count}");
                });

                MyDetailItems.Add(objDocument);
                objectsharingCostsDocumentCreated.BuyShareOtherCostList = MyDetailItems;

                SmartApp.Logger.Info("Saving sharingCostsDocumentCreated...");
                // Saving the created document with its link list writes the link rows; here no
                // delete is needed, because a new document has none.
                SmartApp.Engine.DSOCache.ItemTransactionProvider.Save(objectsharingCostsDocumentCreated, false, false);
                SmartApp.Logger.Info("Updating UX_SD_Buy_SharingCost_BuyTransaction document destination...");
                // Records the new cost document on every cost row of the original document,
                // overwriting any link already stored.
                UpdateUX_SD_Buy_SharingCost_BuyTransactionDocumentDestination(transaction.TransDocument, transaction.TransSerial, transaction.TransDocNumber, objectsharingCostsDocumentCreated.TransDocument, objectsharingCostsDocumentCreated.TransSerial, objectsharingCostsDocumentCreated.TransDocNumber);
            }
            else
            {
                SmartApp.Logger.Info($"Failed to post sharingCostsDocument. Status: {response.Status}");
            }

            //Warn about the difference between the original document and the sharing costs
            vw_UX_SD_Buy_SharingCost_BuyTransaction_Differences(transaction.TransDocument, transaction.TransSerial, transaction.TransDocNumber);


            SmartApp.Logger.Info("InsertSharingCostsDocument completed");
            return response;
        }


        /// <summary>
        /// Reads the first row of the differences view for one document and shows a modal warning
        /// when the absolute SharingCostFinalTotalDocDiff is 0.10 or more. For example -0.15 shows
        /// the warning, while 0.09 only logs. No row, or a value that cannot be converted such as a
        /// database null, logs and returns without a message.
        /// </summary>
        private void vw_UX_SD_Buy_SharingCost_BuyTransaction_Differences(string transDocument, string transSerial, double transDocNumber)
        {

            string sql = $@"
                SELECT TOP 1 *
                FROM vw_UX_SD_Buy_SharingCost_BuyTransaction_Differences
                WHERE TransDocument = @TransDocument
                  AND TransSerial = @TransSerial
                  AND TransDocNumber = @TransDocNumber
            ";

            // The key values go in as parameters, so they need no escaping, unlike the
            // interpolated statements above.
            var p1 = SmartApp.DTO.CreateParameter("@TransDocument", transDocument, DbType.String);
            var p2 = SmartApp.DTO.CreateParameter("@TransSerial", transSerial, DbType.String);
            var p3 = SmartApp.DTO.CreateParameter("@TransDocNumber", transDocNumber, DbType.Double);

            SmartApp.Logger.Info($"Checking Sharing Cost difference for {transDocument}-{transSerial}-{transDocNumber}");

            DataTable dataTable = SmartApp.DTO.GetDataTable(sql, 15, p1, p2, p3);

            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                SmartApp.Logger.Info("No records found in the view. Nothing to compare.");
                return;
            }
            decimal sharingCostDif;
            try
            {
                sharingCostDif = Convert.ToDecimal(dataTable.Rows[0]["SharingCostFinalTotalDocDiff"]);
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, "Error converting SharingCostFinalTotalDocDiff to decimal.");
                return;
            }

            SmartApp.Logger.Info($"Sharing Cost difference calculated: {sharingCostDif}");

            // Math.Abs makes the check symmetric, so a shortfall and an excess of the same size
            // are treated alike.
            if (Math.Abs(sharingCostDif) >= 0.10M)
            {
                var thresholdMsg =
                    $"The Sharing Cost difference exceeds the allowable threshold of 10.\n" +
                    $"Difference: {sharingCostDif:F2}";

                SmartApp.Logger.Info("Threshold exceeded — displaying warning: " + thresholdMsg);

                // MessageBox.Show blocks until the user closes the dialog, so the calling save
                // waits for that click.
                MessageBox.Show(
                    thresholdMsg,
                    "Sharing Cost Difference Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
            }
        }


        /// <summary>
        /// Returns the cost-document link stored on the first row of the original document that has
        /// a non-empty link code and serial, as (document, serial, number). Callers need such a row
        /// to exist, since its fields are read directly.
        /// </summary>
        private Tuple<string, string, long?> GetUX_SD_Buy_SharingCost_BuyTransactionDocumentDestination(string transDocument, string transSerial, double transDocNumber)
        {
            UX_SD_Buy_SharingCost_BuyTransaction uX_SD_Buy_SharingCost = null;
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                uX_SD_Buy_SharingCost = dbContext.UX_SD_Buy_SharingCost_BuyTransaction.Where(w => w.TransDocument == transDocument && w.TransSerial == transSerial && w.TransDocNumber == transDocNumber && !string.IsNullOrEmpty(w.TransDocumentSharingCost) && !string.IsNullOrEmpty(w.TransSerialSharingCost))?.FirstOrDefault();
            }
            return Tuple.Create(uX_SD_Buy_SharingCost.TransDocumentSharingCost, uX_SD_Buy_SharingCost.TransSerialSharingCost, uX_SD_Buy_SharingCost.TransDocNumberSharingCost);
        }

        /// <summary>
        /// Stamps the given cost-document key on every cost row of the original document in one
        /// SaveChanges. The number is cast to long, so any fraction is dropped.
        /// </summary>
        private void UpdateUX_SD_Buy_SharingCost_BuyTransactionDocumentDestination(string transDocument, string transSerial, double transDocNumber, string transDocumentSharingCost, string transSerialSharingCost, double transDocNumberSharingCost)
        {
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                dbContext.UX_SD_Buy_SharingCost_BuyTransaction.Where(w => w.TransDocument == transDocument && w.TransSerial == transSerial && w.TransDocNumber == transDocNumber)
                .ToList()
                .ForEach(fe =>
                {
                    fe.TransDocumentSharingCost = transDocumentSharingCost;
                    fe.TransSerialSharingCost = transSerialSharingCost;
                    fe.TransDocNumberSharingCost = (long)transDocNumberSharingCost;
                });

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes the stored row of each entry, matched on its line and cost type.
        /// </summary>
        public void DeleteSharingCosts(List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions)
        {
            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                MyListUXSDBuySharingCostBuyTransactions.ForEach(fe =>
                {
                    var removeUXSDBuySharingCostBuyTransaction = dbContext.UX_SD_Buy_SharingCost_BuyTransaction.Where(w => w.TransSerial == fe.TransSerial && w.TransDocument == fe.TransDocument && w.TransDocNumber == fe.TransDocNumber && w.ItemID == fe.ItemID && w.LineItemID == fe.LineItemID && w.LineItemSubID == fe.LineItemSubID && w.SharingCostTypeID == fe.SharingCostTypeID)
                    .FirstOrDefault();

                    // An entry with no stored row is skipped without error.
                    if (removeUXSDBuySharingCostBuyTransaction != null)
                        dbContext.UX_SD_Buy_SharingCost_BuyTransaction.Remove(removeUXSDBuySharingCostBuyTransaction);
                });

                // All removals commit together in one SaveChanges.
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Reuses an existing link when one is stored: if a cost row of this document names a cost
        /// document, its code, serial and number are passed so CreateSharingCostsDocument rebuilds
        /// it. Otherwise the given code and serial with number 0 lead to an insert. A stored link
        /// with a null number also passes 0 and so takes the insert path under the stored code.
        /// Exceptions are returned as an InternalServerError response.
        /// </summary>
        public SmartResponse CreateSharingCostsDocumentSage(ItemTransaction transaction, List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions, string transDocument, string transSerial)
        {
            var response = new SmartResponse();

            try
            {
                // The purchase number is cast to long to match the row key, dropping any fraction.
                var sharingCostDocumentClass = GetUXSDBuySharingCostBuyTransaction(transaction.TransDocument, transaction.TransSerial, (long)transaction.TransDocNumber)?.FirstOrDefault(f => !string.IsNullOrEmpty(f.TransDocumentSharingCost) && !string.IsNullOrEmpty(f.TransSerialSharingCost));

                response = CreateSharingCostsDocument(transaction, MyListUXSDBuySharingCostBuyTransactions, sharingCostDocumentClass?.TransDocumentSharingCost ?? transDocument, sharingCostDocumentClass?.TransSerialSharingCost ?? transSerial, sharingCostDocumentClass?.TransDocNumberSharingCost ?? 0);
            }
            catch (Exception ex)
            {
                var errorMessage = $"ExtensibilityHelper.CreateSharingCostsDocumentSage error. Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                response = new SmartResponse { Status = HttpStatusCode.InternalServerError, Data = errorMessage };
                SmartApp.Logger.Error(errorMessage);
            }

            return response;
        }

        /// <summary>
        /// Creates cost rules for every item that has none for the supplier: one rule per item and
        /// cost type, using the item itself as cost item, valid from yesterday for one year.
        /// Amounts are random in [0, 1) and alternate between a fixed value and a percentage. For
        /// example 2 items and 3 types give 6 rules, set in turn as value, percentage, value,
        /// percentage, value, percentage. Each rule is saved on its own, so rules saved before a
        /// failure stay.
        /// </summary>
        public Tuple<bool, string> GenerateSharingCostsForMissingItems(int supplierID)
        {
            bool result = true;
            string message = string.Empty;
            bool setValue = true;
            // Midnight at the start of the previous day, whatever the time of the call; DateEnd is
            // that moment one year later.
            DateTime currentDT = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(-1);
            Random random = new Random();

            try
            {
                //ITEM SHARING COSTS - DYNAMIC LOOP
                List<UX_SD_Buy_SharingCost_Type> myListUXSDBuySharingCostType = GetUXSDBuySharingCostType();
                // With an empty item and isNewDocument false, only the supplier filter applies,
                // and a supplier of 0 returns every rule.
                List<UX_SD_Buy_SharingCost_Item> sharingCostItems = GetUXSDBuySharingCostItem("", supplierID, DateTime.Now, false);

                List<SmartFramework.Sage50c.EF.Item> itemSearch = new ItemHelper(SmartApp).GetItems();
                // An item is missing when its ID appears in none of the supplier's rules; the
                // check runs in memory over both lists.
                List<SmartFramework.Sage50c.EF.Item> missingSharingCostItems = itemSearch.Where(itemSharingCost => sharingCostItems.Any(item => itemSharingCost.ItemID == item.ItemID) == false).ToList();

                foreach (SmartFramework.Sage50c.EF.Item item in missingSharingCostItems)
                {
                    foreach (UX_SD_Buy_SharingCost_Type UX_SD_Buy_SharingCost_Type in myListUXSDBuySharingCostType)
                    {
                        using (DatabaseConnection dbContext = new DatabaseConnection(SmartApp._connectionString))
                        {

                            UX_SD_Buy_SharingCost_Item uX_SD_Buy_SharingCost_Item = new UX_SD_Buy_SharingCost_Item
                            {
                                ItemID = item.ItemID,
                                SharingCostTypeID = UX_SD_Buy_SharingCost_Type.id,
                                SharingCostTypeIDItemID = item.ItemID,
                                DateStart = currentDT,
                                DateEnd = currentDT.AddYears(1),
                                SupplierID = supplierID
                            };

                            if (setValue)
                            {

                                // NextDouble gives a number from 0 up to, but not including, 1, so
                                // every generated amount is below 1.
                                uX_SD_Buy_SharingCost_Item.SharingCostValue = (decimal)random.NextDouble();
                            }
                            else
                            {
                                uX_SD_Buy_SharingCost_Item.SharingCostPercentage = (decimal)random.NextDouble();
                            }
                            dbContext.UX_SD_Buy_SharingCost_Item.Add(uX_SD_Buy_SharingCost_Item);
                            dbContext.SaveChanges();
                            // The flag flips after every saved rule, not per item, so the
                            // alternation carries on across items.
                            setValue = !setValue;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                result = false;
                message = $"ExtensibilityHelper.GenerateSharingCostsForMissingItems error. Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
            }

            // A failure gives false and the message; rules saved before the error remain.
            return Tuple.Create(result, message);
        }

        /// <summary>
        /// True for the eleven integral and floating TypeCodes listed. Char, Boolean, DateTime,
        /// String, a nullable type (which reports Object) and a null type (which reports Empty) all
        /// give false.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            TypeCode typeCode = Type.GetTypeCode(type);

            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Styles the grid columns bound to data: numeric columns are right-aligned, and a mapping
        /// whose Destination equals the column Name sets the header from Source, when non-empty,
        /// and sets read-only. Read-only columns get the given back colour only when
        /// applyColumnBackColor is true and a colour is supplied. Columns without a mapping keep
        /// their header and read-only state. Every bound DataPropertyName must exist in dt, since
        /// its DataType is read directly.
        /// </summary>
        public static void LoadDataGridStyleWizard(DataTable dt, DataGridViewColumnCollection dataGridViewColumns, List<SmartFramework.Core.Models.MappingField> mappingFields, bool applyColumnBackColor = true, System.Drawing.Color? colorCellReadyOnly = default)
        {
            foreach (DataGridViewColumn column in dataGridViewColumns)
            {
                if (string.IsNullOrEmpty(column.DataPropertyName))
                {
                    // Unbound columns have no data type to test and no mapping to apply, so they
                    // are left as they are.
                    continue;
                }

                if (IsNumericType(dt.Columns[column.DataPropertyName].DataType))
                {
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }

                SmartFramework.Core.Models.MappingField getMappingField = mappingFields.FirstOrDefault(fod => fod.Destination == column.Name);
                if (getMappingField != null)
                {
                    string displayName = getMappingField.Source;
                    if (!string.IsNullOrEmpty(displayName))
                    {
                        column.HeaderText = displayName;
                    }

                    column.ReadOnly = getMappingField.ReadOnly;
                    if (applyColumnBackColor && colorCellReadyOnly != null && column.ReadOnly)
                    {
                        column.DefaultCellStyle.BackColor = colorCellReadyOnly.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the profile container stored in local settings under App._AppTitleIDDocAssistant
        /// through ProviderSettingsConverter, and copies its profiles into a new container. With
        /// nothing stored, an empty container is returned instead of null.
        /// </summary>
        public ProfileContainer ReadProfilesDataBase()
        {
            ProfileContainer profileContainer = new ProfileContainer();
            ProfileContainer storedContainer = SmartApp.Settings.GetLocalSettings<ProfileContainer>(App._AppTitleIDDocAssistant, new ProviderSettingsConverter());
            if (storedContainer != null)
            {
                profileContainer.Profiles.AddRange(storedContainer.Profiles);
            }

            return profileContainer;
        }
    }
}
