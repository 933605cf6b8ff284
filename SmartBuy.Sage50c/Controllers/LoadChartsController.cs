/*
 * Builds pie-chart data showing how a purchase document's other costs split across sharing-cost
 * types. The Document setter parses the key into three fields, then LoadDocumentInfoPieChart reads
 * cost lines, line details and the transaction through ExtensibilityHelper. It turns each line
 * into an amount, sums the amounts per type and expresses each sum as a percentage of the
 * document's total other cost.
 */
using NLog;
using SmartBuy.Helpers;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using static SmartFramework.Core.AppHelpers;

namespace SmartBuy.Sage50c.Controllers
{
    public class LoadChartsController
    {
        #region Public Properties

        public ISmartApp SmartApp { get; set; }
        public string Document
        {
            // Expects at least three dash-separated parts: "FC-A-12" sets document "FC", serial
            // "A" and number 12; later parts are ignored, and a non-numeric third part makes
            // Convert.ToInt64 throw.
            set
            {
                _transDocument = value.Split('-')[0];
                _transSerial = value.Split('-')[1];
                _transDocNumber = Convert.ToInt64(value.Split('-')[2]);
            }
        }
        #endregion
        #region Private Properties
        private long _transDocNumber = 0;
        private string _transDocument = string.Empty;
        private string _transSerial = string.Empty;
        #endregion
        public LoadChartsController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public List<PieChart> LoadDocumentInfoPieChart()
        {
            var myPieChart = new List<PieChart>();
            var myListToChart = new List<ListToChart>();
            var extensibilityHelper = new ExtensibilityHelper(SmartApp);
            try
            {
                var listType = extensibilityHelper.GetUXSDBuySharingCostType();
                BuyTransaction buyTransaction = extensibilityHelper.GetBuyTransactions(_transDocument, _transSerial, _transDocNumber);
                // Lines are taken in SharingCostTypeID order; each is matched to the first detail
                // with its item and line IDs, and lines without a detail are left out of the
                // totals.
                extensibilityHelper.GetUXSDBuySharingCostBuyTransaction(_transDocument, _transSerial, _transDocNumber).OrderBy(transaction => transaction.SharingCostTypeID).ToList().ForEach(delegate (UX_SD_Buy_SharingCost_BuyTransaction line)
                {
                    var detail = extensibilityHelper.GetBuyTransactionDetails(_transDocument, _transSerial, _transDocNumber, line.ItemID, line.LineItemID).FirstOrDefault();
                    if (detail != null)
                    {
                        // The base price is the tax-included total when the transaction carries
                        // tax-included prices, otherwise the net total; Type is null when no type
                        // matches the line.
                        var lineToChart = new ListToChart
                        {
                            TypeID = line.SharingCostTypeID,
                            Type = listType.Where(type => type.id == line.SharingCostTypeID).FirstOrDefault()?.desig,
                            IsPercentage = line.SharingCostPercentage.HasValue,
                            Value = 0,
                            UnitPrice = buyTransaction.TransactionTaxIncluded ? detail.TotalTaxIncludedAmount : detail.TotalAmount,
                        };

                        // A line with no percentage counts its fixed value; otherwise the
                        // percentage applies to the base price, so 10 percent of 250 gives 25.
                        if (lineToChart.IsPercentage == false)
                        {
                            lineToChart.Value = Convert.ToDouble(line.SharingCostValue);
                        }
                        else
                        {
                            lineToChart.Value = (Convert.ToDouble(line.SharingCostPercentage) / 100) * lineToChart.UnitPrice;
                        }
                        myListToChart.Add(lineToChart);
                    }
                });
                listType.ForEach(delegate (UX_SD_Buy_SharingCost_Type type)
                {
                    // Types whose lines sum to zero or less get no slice, so the chart lists only
                    // types with a positive share; a document with no cost total gets none.
                    if (myListToChart.Where(lineToChart => lineToChart.TypeID == type.id).Sum(x => x.Value) > 0 && buyTransaction.TotalOtherCostAmount != 0)
                    {
                        // The slice is the type's share of the total other cost in percent,
                        // rounded to two decimals: 25 out of 80 gives 31.25.
                        myPieChart.Add(new PieChart
                        {
                            Legend = type.desig,
                            Value = Math.Round(myListToChart.Where(lineToChart => lineToChart.TypeID == type.id).Sum(x => x.Value) * 100 / buyTransaction.TotalOtherCostAmount, 2)
                        });
                    }
                });
                return myPieChart;
            }
            catch (Exception e)
            {
                // Any failure is logged with its message and inner message, and null is returned,
                // so callers must tell null apart from an empty list.
                SmartApp.Logger.Error(string.Format("LoadChartsController LoadDocumentInfo error: Message: {0}. InnerException: {1}", e.Message, (e.InnerException != null ? e.InnerException.Message : string.Empty)));
                return null;
            }
        }
    }

    #region Models to load lists
    public class PieChart
    {
        public string Legend { get; set; }
        public double Value { get; set; }
    }

    public class ListToChart
    {
        public int TypeID { get; set; }
        public string Type { get; set; }
        public bool IsPercentage { get; set; }
        public double UnitPrice { get; set; }
        public double Value { get; set; }
    }
    #endregion
}
