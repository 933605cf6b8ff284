/*
 * Holds the column names and total label of a cost-sharing grid: supplier, cost type, value,
 * percentage, date range and delete. All of them come from Global strings except the cost type's
 * item ID column, which comes from a constant.
 */
using SmartBuy.Localization;
using SmartBuy.Models;
using SmartFramework.Core.Controllers;
using SmartFramework.Core.Models;
using SmartFramework.Sage50c.BaseObjects;
using SmartFramework.Sage50c.Controllers.Sage;
using SmartFramework.Sage50c.Interfaces;
using System.Data.SqlClient;
using S50cBO22;
using System.Windows.Forms;

namespace SmartBuy.Helpers
{
    /// <summary>
    /// App.LoadSettings registers this class with UnityController.
    /// </summary>
    public class SharingCostsHelper : SmartAppObject
    {
        /// <summary>
        /// A constant, so this column name is the same whatever the values of the Global strings.
        /// </summary>
        public const string _TableCostSharingTypeItemID = "TableCostSharingTypeItemID";

        string ColumnSupplier = Global.TableSupplier;
        string ColumnSupplierText = Global.TableSupplierText;
        string ColumnSupplierCurrencySymbol = Global.TableSupplierCurrencySymbol;

        string ColumnCostSharingType = Global.TableCostSharingType;
        string ColumnCostSharingTypeItemID = _TableCostSharingTypeItemID;
        string ColumnCostSharingTypeText = Global.TableCostSharingTypeText;
        string ColumnCostSharingValue = Global.TableCostSharingValue;
        string ColumnCostSharingPercentage = Global.TableCostSharingPercentage;

        string ColumnCostSharingDateStart = Global.TableCostSharingDateStart;
        string ColumnCostSharingDateEnd = Global.TableCostSharingDateEnd;
        string ColumnCostSharingDelete = Global.TableCostSharingDelete;

        string LabelTotalCostSharing = Global.LabelTotalCostSharing;
        
    }
}
