/*
 * Shows the lines of one buy document in an editable grid where additional costs of several
 * sharing-cost types are spread over the lines, with a one-row totals grid docked beneath it.
 * Setting Document parses the document key and runs LoadInfoByDocument. That method first builds
 * the cost type list from stored sharing records, then the table schema and grid configuration
 * from that list, then one row per stock history line, and finally recomputes costs and totals.
 * Each cost type gets three linked columns (value, percentage, unit value): editing one in the
 * main grid recalculates the other two, the row's cost sums and the totals row, while editing a
 * value or percentage in the totals grid spreads it over all lines. The host reads GetDataToSave
 * and GetDataToSaveLine to persist, and handles Ev_DataGrid_DoubleClick after the public ItemID,
 * UnitPriceToSend and LineItemID fields are filled.
 */
using Newtonsoft.Json;
using SmartBuy.Helpers;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces;
using SmartFramework.Sage50c.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public partial class UserControlBuyTransactionGrid : UserControl
    {
        #region Properties

        /// <summary>
        /// Prefix of every cost column name; LoadTable uses it to separate editable cost columns
        /// from read-only ones, and PaintHeaders uses it to find where the cost columns start.
        /// </summary>
        private const string _listSharingCostColumnName = "ListSharingCost-";
        /// <summary>
        /// Key columns added at the end of the schema; GetDataToSave and the double-click handler
        /// read them to tie a row back to its document line.
        /// </summary>
        private const string _columnLineItemID = "LineItemID";
        private const string _columnLineItemSubID = "LineItemSubID";
        /// <summary>
        /// Suffixes appended to a type's prefix, e.g. type 7 gives ListSharingCost-7-Value,
        /// ListSharingCost-7-Percentage and ListSharingCost-7-UnitValue. The text -UnitValue does
        /// not contain -Value, so each cost column matches exactly one suffix test in
        /// CalculateType.
        /// </summary>
        private const string _suffixValue = "-Value";
        private const string _suffixPercentage = "-Percentage";
        private const string _suffixUnitValue = "-UnitValue";
        /// <summary>
        /// Short captions written over each cost type's three columns in LoadTable; the type's
        /// description is painted above them as a group caption.
        /// </summary>
        private const string _columnValue = "Valor";
        private const string _columnPercentage = "%";
        private const string _columnUnitPrice = "Unit";

        /// <summary>
        /// Must be set before Document, since the load and save paths build an ExtensibilityHelper
        /// from it and ConfigureDataGridView reads the workstation ID through it.
        /// </summary>
        public ISmartApp SmartApp { get; set; }
        public string Document {
            // Expects at least three dash-separated parts (document, serial, number), e.g.
            // "FT-A-12" gives FT, A and 12. Fewer parts throw IndexOutOfRangeException, a
            // non-numeric third part throws FormatException, and any extra parts are ignored.
            // Assigning it loads the whole grid.
            set 
            {
                _transDocument = value.Split('-')[0];
                _transSerial = value.Split('-')[1];
                _transDocNumber = Convert.ToInt64(value.Split('-')[2]);
                LoadInfoByDocument();
            }
        }
        /// <summary>
        /// Table of data in the grid
        /// </summary>
        public DataTable DataTable { 
            // Casts the main grid's DataSource; before LoadTable binds a table this returns null,
            // and a source of another type makes the cast throw.
            get
            {
                return (DataTable)dtGridBuyTransactionView.DataSource;
            }
            set
            {
                dtGridBuyTransactionView.DataSource = value;
            }
        }
        /// <summary>
        /// The one-row totals table bound to the lower grid; it has the main table's schema, so
        /// columns of the two grids match by name when widths are synced.
        /// </summary>
        public DataTable DataTableTotals
        {
            get
            {
                return (DataTable)dtGridBuyTransactionViewTotals.DataSource;
            }
            set
            {
                dtGridBuyTransactionViewTotals.DataSource = value;
            }
        }
        /// <summary>
        /// Flag let know if the grid has new information
        /// </summary>
        public bool GridHasChanges { get; set; }
        #endregion

        #region ColumnsName

        /// <summary>
        /// TABLE - [ColumnItemID]
        /// </summary>
        private string ColumnItemID { get; } = Localization.Global.TableItemID;
        /// <summary>
        /// TABLE - [ColumnItemDescription]
        /// </summary>
        private string ColumnItemDescription { get; } = Localization.Global.TableDescription;
        /// <summary>
        /// TABLE - [ColumnQuantity]
        /// </summary>
        private string ColumnQuantity { get; } = Localization.Global.TableQuantity;
        /// <summary>
        /// TABLE - [ColumnPrice]
        /// </summary>
        private string ColumnPrice { get; } = Localization.Global.TablePrice;
        /// <summary>
        /// TABLE - [ColumnDiscount]
        /// </summary>
        private string ColumnDiscount { get; } = Localization.Global.TableDiscount;
        /// <summary>
        /// TABLE - [ColumnTotalLine]
        /// </summary>
        private string ColumnTotalLine { get; } = Localization.Global.TableTotalLine;
        /// <summary>
        /// TABLE - [ColumnTotalOtherCostAmount]
        /// </summary>
        private string ColumnTotalOtherCostAmount { get; } = Localization.Global.TableTotalOtherCostAmount;
        /// <summary>
        /// TABLE - [ColumnTotalLineOtherCostAmount]
        /// </summary>
        private string ColumnTotalLineOtherCostAmount { get; } = Localization.Global.TableTotalLineOtherCostAmount;
        /// <summary>
        /// TABLE - [ColumnTotalUnitOtherCostAmount]
        /// </summary>
        private string ColumnTotalUnitOtherCostAmount { get; } = Localization.Global.TableTotalUnitOtherCostAmount;
        /// <summary>
        /// TABLE - [ColumnPercentage]
        /// </summary>
        private string ColumnPercentage { get; } = Localization.Global.TableCostSharingPercentage;
        /// <summary>
        /// TABLE - [ColumnTotals]
        /// </summary>
        private string ColumnTotals { get; } = Localization.Global.TableTotals;
        /// <summary>
        /// TABLE - [ColumnMemo]
        /// </summary>
        private string ColumnMemo { get; set; } = Localization.Global.TableMemo;
        #endregion

        #region Variables Windows
        /// <summary>
        /// Key parts of the loaded document, filled by the Document setter and used in every query
        /// and in each saved record.
        /// </summary>
        private string _transDocument = string.Empty;
        private string _transSerial = string.Empty;
        private long _transDocNumber = 0;
        /// <summary>
        /// One entry per stored sharing-cost record of the document: type ID, column prefix
        /// ListSharingCost-{id}, type description, stored value, stored percentage, ItemID and
        /// LineItemID.
        /// </summary>
        private List<Tuple<int, string, string, decimal, decimal, string, long>> ListSharingCost { get; set; } = new List<Tuple<int, string, string, decimal, decimal, string, long>>();
        /// <summary>
        /// One entry per cost type: type ID, then the Value, Percentage and UnitValue column names,
        /// each followed by its description-based counterpart. Its order fixes the order of the
        /// cost columns in the schema.
        /// </summary>
        private List<Tuple<int, string, string, string, string, string, string>> ListSharingCostType { get; set; } = new List<Tuple<int, string, string, string, string, string, string>>();
        /// <summary>
        /// Columns that Calculation ignores and, for the totals grid, whose editing is cancelled;
        /// both lists are filled in LoadTable from the bound columns.
        /// </summary>
        private List<string> ListReadOnlyColumns { get; set; } = new List<string>();
        private List<string> ListReadOnlyTotalsColumns { get; set; } = new List<string>();
        /// <summary>
        /// Gates PaintGrid; while false, no group captions are drawn.
        /// </summary>
        private bool shouldRepaintHeaders = true;
        #endregion

        #region Public Variables

        /// <summary>
        /// Filled from the clicked row just before Ev_DataGrid_DoubleClick is raised;
        /// UnitPriceToSend receives the row's line total.
        /// </summary>
        public double UnitPriceToSend;
        public string ItemID;
        public Int64 LineItemID;
        public EventHandler Ev_DataGrid_DoubleClick;
        /// <summary>
        /// Previous cell text that Calculation compares against; a recalculation runs only when the
        /// cell's text differs from it. InputValueTotals plays the same role for the totals grid
        /// and is filled when a totals edit starts.
        /// </summary>
        public string InputValue { get; set; } = string.Empty;
        public string InputValueTotals { get; set; } = string.Empty;


        #endregion

        #region Constructor
        /// <summary>
        /// With this constructor SmartApp stays null until assigned, so Document must not be set
        /// before SmartApp.
        /// </summary>
        public UserControlBuyTransactionGrid()
        {
            InitializeComponent();
        }

        public UserControlBuyTransactionGrid(ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one record per table row and per cost type, so 4 rows and 2 types give 8 records.
        /// The type's catalog ItemID comes from a fresh type list, and an unknown type leaves it
        /// null.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction> GetDataToSave()
        {
            List<UX_SD_Buy_SharingCost_BuyTransaction> resultList = new List<UX_SD_Buy_SharingCost_BuyTransaction>();
            ExtensibilityHelper extensibilityHelper = new ExtensibilityHelper(SmartApp);
            List<UX_SD_Buy_SharingCost_Type> sharingCostTypeList = extensibilityHelper.GetUXSDBuySharingCostType();

            ((DataTable)dtGridBuyTransactionView.DataSource).Rows.Cast<DataRow>().ToList().ForEach(fe => {
                ListSharingCostType.ForEach(feSharingCostType => 
                {
                    UX_SD_Buy_SharingCost_BuyTransaction resultado = new UX_SD_Buy_SharingCost_BuyTransaction
                    {
                        TransDocument = _transDocument,
                        TransSerial = _transSerial,
                        TransDocNumber = _transDocNumber,
                        ItemID = fe[ColumnItemID].ToString(),
                        LineItemID = Convert.ToInt32(fe[_columnLineItemID]),
                        LineItemSubID = Convert.ToInt32(fe[_columnLineItemSubID]),
                        SharingCostTypeID = feSharingCostType.Item1,
                        SharingCostTypeIDItemID = sharingCostTypeList.FirstOrDefault(fod => fod.id == feSharingCostType.Item1)?.ItemID,
                        SharingCostValue = Convert.ToDecimal(fe[feSharingCostType.Item2]),
                        SharingCostPercentage = Convert.ToDecimal(fe[feSharingCostType.Item4])
                    };

                    // Uses the stored value when it is positive; otherwise applies the percentage
                    // to the row price. Value 0, percentage 10 and price 50 give 0.10 × 50 = 5.
                    resultado.SharingCostFinal = (resultado.SharingCostValue is null || resultado.SharingCostValue <= 0) ? Convert.ToDecimal(resultado.SharingCostPercentage) / 100 * Convert.ToDecimal(fe[ColumnPrice]) : resultado.SharingCostValue;
                    resultList.Add(resultado);
                });
            });

            return resultList;
        }

        /// <summary>
        /// One memo record per table row, carrying only the document key, the ItemID and the memo
        /// text.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> GetDataToSaveLine()
        {
            List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> resultList = new List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line>();

            ((DataTable)dtGridBuyTransactionView.DataSource).Rows.Cast<DataRow>().ToList().ForEach(fe =>
            {
                resultList.Add(new UX_SD_Buy_SharingCost_BuyTransaction_Info_Line {
                    TransDocument = _transDocument,
                    TransSerial = _transSerial,
                    TransDocNumber = _transDocNumber,
                    ItemID = fe[ColumnItemID].ToString(),
                    Memo = fe[ColumnMemo].ToString()
                });
            });

            return resultList;
        }
        /// <summary>
        /// Fills the Memo column from saved line info matched on ItemID alone; when several saved
        /// entries share an ItemID the first wins, and every row with that ItemID gets it.
        /// </summary>
        public void LoadDocumentData()
        {
            ExtensibilityHelper extensibilityHelper = new ExtensibilityHelper(SmartApp);
            List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> dataLines = extensibilityHelper.GetUXSDBuySharingCostBuyTransactionInfoLine(_transDocument, _transSerial, _transDocNumber);
            ((DataTable)dtGridBuyTransactionView.DataSource).Rows.Cast<DataRow>().ToList().ForEach(fe =>
            {
                fe[ColumnMemo] = dataLines.FirstOrDefault(fod => fod.ItemID == fe[ColumnItemID].ToString())?.Memo;
            });
        }

        /// <summary>
        /// Maps a per-type column name to its template name in the grid configuration:
        /// ListSharingCost-12-Value loses its digits to become ListSharingCost--Value, the double
        /// dash collapses to ListSharingCost-Value, and leading or trailing dashes are trimmed.
        /// </summary>
        private string RemoveAllNumericParts(string input)
        {
            return Regex.Replace(input, @"\d+", "").Replace("--", "-").Trim('-');
        }

        /// <summary>
        /// Copies display settings from template column fod under the new name and display index.
        /// When no template was found the configuration gets nothing, but the table column is still
        /// added as double.
        /// </summary>
        private void AddColumnToDefaultDataGridViewConfiguration(SmartFramework.Sage50c.Views.Component.DataGridView dataGridView, DataTable dt, CustomDataGridView.Lib.Models.DataGridViewConfigurationColumn fod, string columnName, int displayIndex)
        {
            if(fod != null)
            {
                dataGridView.DefaultDataGridViewConfiguration.Columns.Add(new CustomDataGridView.Lib.Models.DataGridViewConfigurationColumn
                {
                    ColumnName = columnName,
                    HeaderText = fod.HeaderText,
                    Width = fod.Width,
                    DisplayIndex = displayIndex,
                    Visible = fod.Visible,
                    ReadOnly = fod.ReadOnly,
                    Format = fod.Format,
                    Type = fod.Type,
                    Aligment = fod.Aligment,
                    FontStyle = fod.FontStyle
                });
            }

            dt.Columns.Add(columnName, typeof(double));
        }

        /// <summary>
        /// Builds the column set shared by both grids and, as a side effect, appends the cost and
        /// trailing columns to the grid's DefaultDataGridViewConfiguration, so
        /// ConfigureDataGridView must load that configuration first. Table order is six document
        /// columns, three columns per cost type, then the computed and key columns.
        /// </summary>
        private DataTable GetDataTableSchema(SmartFramework.Sage50c.Views.Component.DataGridView dataGridView)
        {
            DataTable dt = new DataTable();

            // These six come first; PaintHeaders spans its document caption over column indexes 0
            // to 5.
            dt.Columns.Add(ColumnItemID, typeof(string));
            dt.Columns.Add(ColumnItemDescription, typeof(string));
            dt.Columns.Add(ColumnQuantity, typeof(double));
            dt.Columns.Add(ColumnPrice, typeof(double));
            dt.Columns.Add(ColumnDiscount, typeof(double));
            dt.Columns.Add(ColumnTotalLine, typeof(double));

            // -1 marks that no display index has been taken yet.
            int? displayIndex = -1;

            ListSharingCostType.ForEach(fe => 
            {
                // The first cost type anchors the display index at its template UnitValue column,
                // and later types keep counting from there. With a template index of 6, the first
                // type gets 6, 7, 8 and the second gets 9, 10, 11.
                displayIndex = displayIndex == -1 ? dataGridView.DefaultDataGridViewConfiguration.Columns.FirstOrDefault(w => w.ColumnName == RemoveAllNumericParts(fe.Item6)).DisplayIndex : displayIndex;

                // Each type adds its UnitValue, Value and Percentage columns in that order, both
                // to the table and to the configuration.
                AddColumnToDefaultDataGridViewConfiguration(dataGridView, dt, dataGridView.DefaultDataGridViewConfiguration.Columns.FirstOrDefault(w => w.ColumnName == RemoveAllNumericParts(fe.Item6)), fe.Item6, (int)displayIndex++);
                AddColumnToDefaultDataGridViewConfiguration(dataGridView, dt, dataGridView.DefaultDataGridViewConfiguration.Columns.FirstOrDefault(w => w.ColumnName == RemoveAllNumericParts(fe.Item2)), fe.Item2, (int)displayIndex++);
                AddColumnToDefaultDataGridViewConfiguration(dataGridView, dt, dataGridView.DefaultDataGridViewConfiguration.Columns.FirstOrDefault(w => w.ColumnName == RemoveAllNumericParts(fe.Item4)), fe.Item4, (int)displayIndex++);
            });

            // Appends the second configuration's columns after the cost columns. displayIndex
            // already points one past the last cost column and each entry takes displayIndex + 1,
            // so after 6 to 11 above these get 13, 14 and so on; with no cost types they start at
            // 0.
            JsonConvert.DeserializeObject<CustomDataGridView.Lib.Models.DataGridViewConfiguration>(Properties.Resources.DataGridViewConfiguration2).Columns.ForEach(fe => {
                var item = fe;
                int? newDisplayIndex;
                item.DisplayIndex = newDisplayIndex = displayIndex + 1;
                displayIndex = newDisplayIndex;
                dataGridView.DefaultDataGridViewConfiguration.Columns.Add(fe);
            });

            // Filled by CalculateCosts; the key columns follow. LineItemSubID is typed string
            // while LineItemID is Int64.
            dt.Columns.Add(ColumnTotalOtherCostAmount, typeof(double));
            dt.Columns.Add(ColumnTotalLineOtherCostAmount, typeof(double));
            dt.Columns.Add(ColumnTotalUnitOtherCostAmount, typeof(double));
            dt.Columns.Add(ColumnPercentage, typeof(double));
            dt.Columns.Add(_columnLineItemID, typeof(Int64));
            dt.Columns.Add(ColumnMemo, typeof(string));
            dt.Columns.Add(_columnLineItemSubID, typeof(string));

            return dt;
        }

        /// <summary>
        /// Replaces the grid configuration with the first embedded template, then adjusts the
        /// header layout so PaintGrid can draw group captions in its top half.
        /// </summary>
        private void ConfigureDataGridView(SmartFramework.Sage50c.Views.Component.DataGridView dataGridView)
        {
            dataGridView.DefaultDataGridViewConfiguration = JsonConvert.DeserializeObject<CustomDataGridView.Lib.Models.DataGridViewConfiguration>(Properties.Resources.DataGridViewConfiguration1);

            // Enable resizing of the header row
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            // The top half holds the painted group caption; the bottom half, aligned BottomCenter
            // below, holds the column's own header text.
            dataGridView.ColumnHeadersHeight = dataGridView.ColumnHeadersHeight * 2;

            // Align header text to center 
            dataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            // Without this, WinForms ignores the header cell colours set in LoadTable and draws
            // the system style.
            dataGridView.EnableHeadersVisualStyles = false;

            dataGridView.TopLeftButtonVisible = false;
            // Read through SmartApp, so it must be set before loading.
            dataGridView.WorkstationID = SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID;
        }

        /// <summary>
        /// Must run after LoadListSharingCost, because both the schema and the header loop read
        /// ListSharingCostType.
        /// </summary>
        private void LoadTable()
        {
            ConfigureDataGridView(dtGridBuyTransactionView);
            ConfigureDataGridView(dtGridBuyTransactionViewTotals);

            // Binding the DataSource creates the grid columns that the loops below index by name.
            DataTable = GetDataTableSchema(dtGridBuyTransactionView);
            DataTableTotals = GetDataTableSchema(dtGridBuyTransactionViewTotals);

            dtGridBuyTransactionView.Columns.Cast<DataGridViewColumn>().ToList().ForEach(column =>
            {
                column.HeaderCell.Style.BackColor = ColorTranslator.FromHtml("#51534A");
                column.HeaderCell.Style.ForeColor = Color.White; // Text color
            });

            // Item2, Item4 and Item6 are the Value, Percentage and UnitValue column names of each
            // type.
            ListSharingCostType.ForEach(feSharingCostType =>
            {
                dtGridBuyTransactionView.Columns[feSharingCostType.Item2].HeaderText = _columnValue;
                dtGridBuyTransactionView.Columns[feSharingCostType.Item4].HeaderText = _columnPercentage;
                dtGridBuyTransactionView.Columns[feSharingCostType.Item6].HeaderText = _columnUnitPrice;
            });

            // Without auto sizing, the totals Paint handler can copy widths from the main grid
            // without Fill mode redistributing them.
            dtGridBuyTransactionViewTotals.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            dtGridBuyTransactionViewTotals.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            // In the main grid only cost columns and Memo stay editable; every other column goes
            // into the read-only list.
            ListReadOnlyColumns.AddRange(dtGridBuyTransactionView.Columns.Cast<DataGridViewColumn>().Where(w => !w.Name.StartsWith(_listSharingCostColumnName) && w.Name != "Memo").Select(s => s.Name));
            // In the totals grid a type's UnitValue is read-only too, which leaves only the
            // per-type Value and Percentage totals editable: ListSharingCost-7-Value can be
            // edited, ListSharingCost-7-UnitValue cannot.
            ListReadOnlyTotalsColumns.AddRange(dtGridBuyTransactionViewTotals.Columns.Cast<DataGridViewColumn>().Where(w => (!w.Name.StartsWith(_listSharingCostColumnName) || (w.Name.StartsWith(_listSharingCostColumnName) && w.Name.EndsWith(_suffixUnitValue))) && w.Name != "Memo").Select(s => s.Name));
        }

        /// <summary>
        /// Reads the document's stored sharing-cost records, joins each one to its type, and
        /// derives one column set per type.
        /// </summary>
        private void LoadListSharingCost()
        {
            ExtensibilityHelper extensibilityHelper = new ExtensibilityHelper(SmartApp);
            List<UX_SD_Buy_SharingCost_Type> listSharingCostType = extensibilityHelper.GetUXSDBuySharingCostType();
            ListSharingCost.AddRange(extensibilityHelper.GetUXSDBuySharingCostBuyTransaction(_transDocument, _transSerial, _transDocNumber).Select(fe => {
                UX_SD_Buy_SharingCost_Type elem = listSharingCostType.FirstOrDefault(w => w.id == fe.SharingCostTypeID);

                // The column prefix uses the joined type's id, and null stored amounts become 0.
                return Tuple.Create(fe.SharingCostTypeID, string.Format("{0}{1}", _listSharingCostColumnName, elem?.id), elem?.desig, fe.SharingCostValue.GetValueOrDefault(), fe.SharingCostPercentage.GetValueOrDefault(), fe.ItemID, fe.LineItemID);
            }).ToList());

            // Tuple equality compares all seven items, so only fully identical records collapse.
            ListSharingCost = ListSharingCost.Distinct().ToList();
            // Groups records by type ID; the first record of each group supplies the prefix and
            // description, e.g. type 7 described desc gives ListSharingCost-7-Value and
            // desc-Value. GroupBy keeps first-seen order, and PaintHeaders groups the same list
            // the same way so its captions line up.
            ListSharingCostType = ListSharingCost.GroupBy(fe => fe.Item1)
                                            .Select(group => Tuple.Create(
                                                group.Key,
                                                group.First().Item2 + _suffixValue,
                                                group.First().Item3 + _suffixValue,
                                                group.First().Item2 + _suffixPercentage,
                                                group.First().Item3 + _suffixPercentage,
                                                group.First().Item2 + _suffixUnitValue,
                                                group.First().Item3 + _suffixUnitValue
                                            ))
                                            .ToList();
        }

        /// <summary>
        /// Order matters: the cost types must exist before LoadTable builds columns from them,
        /// memos load after the rows are added, and the per-cell Calculation pass runs before the
        /// row costs and totals that depend on its results.
        /// </summary>
        private void LoadInfoByDocument()
        {
            ExtensibilityHelper extensibilityHelper = new ExtensibilityHelper(SmartApp);
            LoadListSharingCost();
            LoadTable();
            List<StockHistory> listStockHistory = new List<StockHistory>();
            List<BuyTransactionDetail> listBuyTransactionDetail = new List<BuyTransactionDetail>();
            List<ItemName> listItemNames = new List<ItemName>();
            bool documentHaveTax = false;
            listStockHistory = extensibilityHelper.GetStockHistories(_transDocument, _transSerial, _transDocNumber);
            listBuyTransactionDetail = extensibilityHelper.GetBuyTransactionDetails(_transDocument, _transSerial, _transDocNumber, string.Empty);
            // The tax flag chooses tax-included or net price and total for every line.
            documentHaveTax = extensibilityHelper.GetBuyTransactions(_transDocument, _transSerial, _transDocNumber).TransactionTaxIncluded;

            // With no stock history the table stays empty, and the steps after this block run on
            // zero rows.
            if (listStockHistory != null && listStockHistory.Count > 0)
            {
                DataRow dr = null;
                // Descriptions for all stocked items are fetched at once, in the OS language.
                listItemNames = extensibilityHelper.GetItemNames(listStockHistory.Select(s => s.ItemID).ToList(), SmartApp.Engine.SystemSettings.StartUpInfo.OSLanguageID);
                listStockHistory.ForEach(line =>
                {
                    // Each stock line must have a matching detail with the same ItemID and
                    // LineItemID. Otherwise transactionDetail is null.
                    BuyTransactionDetail transactionDetail = listBuyTransactionDetail.Where(detail => detail.ItemID == line.ItemID && detail.LineItemID == line.LineItemID).ToList().FirstOrDefault();
                    decimal costPostVAT = Convert.ToDecimal((line.TotalOtherCostsAmount + (documentHaveTax ? transactionDetail.TotalTaxIncludedAmount : transactionDetail.TotalNetAmount)) / line.Quantity);
                    dr = DataTable.NewRow();
                    dr[ColumnItemID] = line.ItemID;
                    dr[ColumnItemDescription] = listItemNames.FirstOrDefault(fod => fod.ItemID == line.ItemID)?.Description;
                    dr[ColumnQuantity] = line.Quantity;
                    dr[ColumnPrice] = documentHaveTax ? transactionDetail.TaxIncludedPrice : transactionDetail.UnitPrice;
                    dr[ColumnDiscount] = transactionDetail.DiscountPercent;
                    dr[ColumnTotalLine] = documentHaveTax ? transactionDetail.TotalTaxIncludedAmount : transactionDetail.TotalNetAmount;

                    // For each type, stored records matching the type, ItemID and LineItemID are
                    // summed. Value is quantity times that sum, UnitValue is the sum divided by
                    // quantity, and Percentage is the summed percentage: a stored 2 on quantity 5
                    // gives Value 10 and UnitValue 0.4.
                    ListSharingCostType.ForEach(fe => {
                        dr[fe.Item2] = (Convert.ToDecimal(line.Quantity) * ListSharingCost.Where(w => w.Item1 == fe.Item1 && w.Item6 == line.ItemID && w.Item7 == line.LineItemID).Sum(s => s.Item4));
                        dr[fe.Item4] = ListSharingCost.Where(w => w.Item1 == fe.Item1 && w.Item6 == line.ItemID && w.Item7 == line.LineItemID).Sum(s => s.Item5);
                        dr[fe.Item6] = (ListSharingCost.Where(w => w.Item1 == fe.Item1 && w.Item6 == line.ItemID && w.Item7 == line.LineItemID).Sum(s => s.Item4) / Convert.ToDecimal(line.Quantity));
                    });

                    // Zeros until CalculateCosts fills these after the calculation pass.
                    dr[ColumnTotalOtherCostAmount] = 0;
                    dr[ColumnTotalLineOtherCostAmount] = 0;
                    dr[ColumnTotalUnitOtherCostAmount] = 0;
                    dr[ColumnPercentage] = 0;
                    dr[_columnLineItemID] = line.LineItemID;
                    dr[_columnLineItemSubID] = line.LineItemSubID;
                    DataTable.Rows.Add(dr);
                });
            }

            dtGridBuyTransactionView.ClearSelection();
            LoadDocumentData();
            // Replays Calculation for every editable cost cell of every row, with costs, totals
            // and forceValue turned off, so zero cells are skipped. Columns run in index order
            // UnitValue, Value, Percentage within each type, so a later nonzero column's result
            // overwrites what an earlier one derived.
            dtGridBuyTransactionView.Rows.Cast<DataGridViewRow>().ToList().ForEach(feRow =>
            {
                dtGridBuyTransactionView.Columns.Cast<DataGridViewColumn>().Where(w => !ListReadOnlyColumns.Contains(w.Name) && w.Name != "Memo").ToList().ForEach(feColumn =>
                {
                    Calculation(dtGridBuyTransactionView, new DataGridViewCellEventArgs(feColumn.Index, feRow.Index), false, false, false);
                });
            });
            // Costs and totals run once over all rows instead of once per cell.
            CalculateCosts(DataTable.Rows.Cast<DataRow>().ToList());
            CalculateTotals();
        }

        /// <summary>
        /// Recalculates the two sibling columns of a cost cell from the cell, the row's line total
        /// and its quantity; forceValue false skips zero values. Quantity and line total are
        /// decimal divisors, so both must be nonzero.
        /// </summary>
        private void CalculateType(int columnIndex, int rowIndex, bool forceValue = true)
        {
            DataGridViewCell dataGridViewCell = dtGridBuyTransactionView[columnIndex, rowIndex];
            // Takes the suffix from the last dash: ListSharingCost-7-UnitValue gives -UnitValue,
            // and removing it leaves the prefix ListSharingCost-7.
            string finalString = dataGridViewCell.OwningColumn.Name.Substring(dataGridViewCell.OwningColumn.Name.LastIndexOf("-"));
            DataGridViewCell totalLine = dtGridBuyTransactionView[ColumnTotalLine, rowIndex];
            DataGridViewCell qty = dtGridBuyTransactionView[ColumnQuantity, rowIndex];

            // If any of the three does not parse, such as an empty cell, the row is left
            // unchanged.
            if (decimal.TryParse(dataGridViewCell.Value.ToString(), out decimal value) && decimal.TryParse(totalLine.Value.ToString(), out decimal total) && decimal.TryParse(qty.Value.ToString(), out decimal quantity))
            {
                decimal round;
                string columnsName = dataGridViewCell.OwningColumn.Name.Replace(finalString, string.Empty);
                if(dataGridViewCell.OwningColumn.Name.Contains(_suffixPercentage) && (value != 0 || forceValue))
                {
                    // Percentage 10 on a line total of 250 gives a value of 25.00, and a unit
                    // value of 25 / 5 = 5 on quantity 5.
                    round = Math.Round(((value * total) / 100), 2, MidpointRounding.AwayFromZero);
                    dtGridBuyTransactionView[columnsName + _suffixValue, rowIndex].Value = round;
                    dtGridBuyTransactionView[columnsName + _suffixUnitValue, rowIndex].Value = (round / quantity);
                }
                // Value 30 on a total of 250 gives 12 percent and a unit value of 6 on quantity 5;
                // the percentage is not rounded.
                if (dataGridViewCell.OwningColumn.Name.Contains(_suffixValue) && (value != 0 || forceValue))
                {
                    round = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                    dtGridBuyTransactionView[columnsName + _suffixPercentage, rowIndex].Value = (round / total) * 100;
                    dtGridBuyTransactionView[columnsName + _suffixUnitValue, rowIndex].Value = (round / quantity);
                }
                // Unit value 4.333 on quantity 3 gives 12.999, which rounds to a value of 13.00
                // and 5.2 percent of 250.
                if (dataGridViewCell.OwningColumn.Name.Contains(_suffixUnitValue) && (value != 0 || forceValue))
                {
                    round = Math.Round((value * quantity), 2, MidpointRounding.AwayFromZero);
                    dtGridBuyTransactionView[columnsName + _suffixValue, rowIndex].Value = round;
                    dtGridBuyTransactionView[columnsName + _suffixPercentage, rowIndex].Value = (round / total) * 100;
                }                
            }
        }

        /// <summary>
        /// For each row, sums the Value and Percentage columns over all cost types, skipping cells
        /// that do not parse, and writes the four computed columns.
        /// </summary>
        private void CalculateCosts(List<DataRow> listDataRows)
        {
            listDataRows.ForEach(drValue =>
            {
                decimal totalTypesPerRow = 0;
                decimal totalTypesPercentagePerRow = 0;

                ListSharingCostType.ForEach(feType => {
                    if (decimal.TryParse(drValue[feType.Item2].ToString(), out decimal typeValue))
                    {
                        totalTypesPerRow += typeValue;
                    }
                    if (decimal.TryParse(drValue[feType.Item4].ToString(), out decimal typePercentage))
                    {
                        totalTypesPercentagePerRow += typePercentage;
                    }
                });

                // Only the displayed other-cost total is rounded; the line total with costs uses
                // the unrounded sum. Types at 10 and 5.555 give 15.56 here but 100 + 15.555 =
                // 115.555 below, and 28.88875 per unit on quantity 4; a quantity of 0 makes the
                // decimal division throw.
                drValue[ColumnTotalOtherCostAmount] = Math.Round(totalTypesPerRow, 2, MidpointRounding.AwayFromZero);
                drValue[ColumnTotalLineOtherCostAmount] = Convert.ToDecimal(drValue[ColumnTotalLine]) + totalTypesPerRow;
                drValue[ColumnTotalUnitOtherCostAmount] = Convert.ToDecimal(drValue[ColumnTotalLineOtherCostAmount]) / Convert.ToDecimal(drValue[ColumnQuantity]);
                drValue[ColumnPercentage] = totalTypesPercentagePerRow;
            });
        }

        /// <summary>
        /// Creates the single totals row on the first call and updates it in place afterwards, so
        /// the totals table keeps one row.
        /// </summary>
        private void CalculateTotals()
        {
            DataRow drTotal = (DataTableTotals.Rows.Count == 0) ? DataTableTotals.NewRow() : DataTableTotals.Rows[0];
            List<DataRow> listDataRows = DataTable.Rows.Cast<DataRow>().ToList();
            // The item column carries the localized totals label.
            drTotal[ColumnItemID] = ColumnTotals;
            drTotal[ColumnItemDescription] = string.Empty;
            // Quantity, price, discount and line total are plain sums over the rows.
            drTotal[ColumnQuantity] = listDataRows.Sum(s => Convert.ToDouble(s[ColumnQuantity]));
            drTotal[ColumnPrice] = listDataRows.Sum(s => Convert.ToDouble(s[ColumnPrice]));
            drTotal[ColumnDiscount] = listDataRows.Sum(s => Convert.ToDouble(s[ColumnDiscount]));
            drTotal[ColumnTotalLine] = listDataRows.Sum(s => Convert.ToDouble(s[ColumnTotalLine]));
            ListSharingCostType.ForEach(fe =>
            {
                drTotal[fe.Item2] = listDataRows.Sum(s => Convert.ToDecimal(s[fe.Item2]));
                // Per-type percentages are a simple mean over rows, not weighted by line total: 10
                // and 20 give 15.
                drTotal[fe.Item4] = (listDataRows.Sum(s => Convert.ToDecimal(s[fe.Item4])) / listDataRows.Count);
            });
            drTotal[ColumnTotalOtherCostAmount] = listDataRows.Sum(s => Convert.ToDouble(s[ColumnTotalOtherCostAmount]));
            drTotal[ColumnTotalLineOtherCostAmount] = listDataRows.Sum(s => Convert.ToDouble(s[ColumnTotalLineOtherCostAmount]));
            drTotal[ColumnPercentage] = (listDataRows.Sum(s => Convert.ToDouble(s[ColumnPercentage])) / listDataRows.Count);
            if (DataTableTotals.Rows.Count == 0)
            {
                DataTableTotals.Rows.Add(drTotal);
            }
        }

        /// <summary>
        /// Draws a caption across numberInteractions adjacent header cells starting at column index
        /// startPosition, covering the top half of the doubled header. It uses column indexes, not
        /// display indexes, so the spanned columns must sit next to each other on screen.
        /// </summary>
        private void PaintGrid(SmartFramework.Sage50c.Views.Component.DataGridView dataGridView, PaintEventArgs e, string columnHeaderText, int startPosition, int numberInteractions)
        {
            if (shouldRepaintHeaders)
            {
                // Row index -1 addresses the header cell.
                var cellRectangle = dataGridView.GetCellDisplayRectangle(startPosition, -1, true);

                var cumulativeWidth = 0;

                // Adds the widths of the following columns, counting only their visible parts.
                // Spans of 60, 60 and 80 give 60 + 140 − 2 = 198 pixels.
                for (int i = 1; i < numberInteractions; i++)
                {
                    cumulativeWidth += dataGridView.GetCellDisplayRectangle(startPosition + i, -1, true).Width;
                }

                // A one-pixel inset on each side keeps the header's grid lines visible around the
                // caption.
                cellRectangle.X += 1;
                cellRectangle.Y += 1;
                cellRectangle.Width = cellRectangle.Width + cumulativeWidth - 2;
                // Half the header height minus 2 keeps the caption above the column's own header
                // text.
                cellRectangle.Height = (cellRectangle.Height / 2) - 2;

                using (var backBrush = new SolidBrush(dataGridView.ColumnHeadersDefaultCellStyle.BackColor))
                using (var foreBrush = new SolidBrush(dataGridView.ColumnHeadersDefaultCellStyle.ForeColor))
                using (var stringFormat = new StringFormat())
                {
                    e.Graphics.FillRectangle(backBrush, cellRectangle);
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(columnHeaderText, dataGridView.ColumnHeadersDefaultCellStyle.Font, foreBrush, cellRectangle, stringFormat);
                }
                
            }
        }

        /// <summary>
        /// Shared by the end-edit handler, the load pass and the totals spreading. It acts only on
        /// an editable, non-Memo cell whose text differs from InputValue, and does nothing before
        /// LoadTable fills ListReadOnlyColumns.
        /// </summary>
        private void Calculation(SmartFramework.Sage50c.Views.Component.DataGridView dataGridView, DataGridViewCellEventArgs e, bool calculateCosts = true, bool calculateTotals = true, bool forceValue = true)
        {
            object input = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

            if (ListReadOnlyColumns.Count > 0 && !ListReadOnlyColumns.Contains(dataGridView.Columns[e.ColumnIndex].Name) && dataGridView.Columns[e.ColumnIndex].Name != "Memo" && InputValue != input.ToString())
            {
                CalculateType(e.ColumnIndex, e.RowIndex, forceValue);

                if (calculateCosts)
                {
                    // The grid row's own table row, also when the grid is sorted.
                    CalculateCosts(new List<DataRow> { ((DataRowView)dataGridView.Rows[e.RowIndex].DataBoundItem).Row });
                    // Repaints the row so the computed columns show their new values.
                    dataGridView.InvalidateRow(e.RowIndex);
                }

                if (calculateTotals)
                {
                    CalculateTotals();
                }
            }
        }

        /// <summary>
        /// Draws the Documento caption over the six document columns, then each cost type's
        /// description over its three columns.
        /// </summary>
        private void PaintHeaders(PaintEventArgs e)
        {
            SmartFramework.Sage50c.Views.Component.DataGridView dataGridView = dtGridBuyTransactionView;
            // Drawing exceptions are caught here so they do not propagate out of the Paint
            // handler.
            try
            {
                // SuspendLayout and ResumeLayout act on the user control, not on the grid.
                SuspendLayout();
                PaintGrid(dataGridView, e, "Documento", 0, 6);
                var columns_ListSharingCost = dataGridView.Columns.Cast<DataGridViewColumn>().Where(w => w.Name.StartsWith(_listSharingCostColumnName));
                // With no cost columns there are no names either, so no cost caption is drawn.
                var startPosition = columns_ListSharingCost.FirstOrDefault()?.Index ?? 0;
                // Built with the same grouping as ListSharingCostType, so the i-th name belongs to
                // the i-th three-column block; each block starts three indexes after the previous
                // one.
                var names = ListSharingCost.GroupBy(fe => fe.Item1).Select(group => group.First().Item3).ToArray();

                var tempPosition = startPosition;
                for (int i = 0; i < names.Count(); i++)
                {
                    PaintGrid(dataGridView, e, names[i], tempPosition, 3);
                    tempPosition += 3;
                }
                
                ResumeLayout();
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Keeps the totals column widths in step; the totals paint handler reads neither argument,
        /// so null is passed.
        /// </summary>
        private void dtGridBuyTransactionView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            dtGridBuyTransactionViewTotals_Paint(sender, null);
        }

        /// <summary>
        /// Header double-clicks (row -1) are ignored.
        /// </summary>
        private void dtGridBuyTransactionView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                // The grid row's own table row, also when the grid is sorted.
                var rowValues = ((DataRowView)dtGridBuyTransactionView.Rows[e.RowIndex].DataBoundItem).Row;
                ItemID = rowValues[ColumnItemID].ToString();
                UnitPriceToSend = Convert.ToDouble(rowValues[ColumnTotalLine]);
                LineItemID = Convert.ToInt64(rowValues[_columnLineItemID]);
                Ev_DataGrid_DoubleClick?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Marks the grid dirty and recalculates with every option on, so even a zero entry updates
        /// its siblings, the row's costs and the totals.
        /// </summary>
        private void dtGridBuyTransactionView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            GridHasChanges = true;
            Calculation((SmartFramework.Sage50c.Views.Component.DataGridView)sender, e);
        }

        private void dtGridBuyTransactionView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
        }

        private void dtGridBuyTransactionView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Wired to both grids. Editable cells holding zero are drawn white on red; empty cells do
        /// not parse and keep their normal style.
        /// </summary>
        private void dtGridBuyTransactionView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && !((DataGridView)sender).Columns[e.ColumnIndex].ReadOnly && decimal.TryParse(e.Value.ToString(), out decimal v) && v == 0)
            {
                e.CellStyle.ForeColor = Color.White;
                e.CellStyle.BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Mirrors horizontal scrolling in the totals grid, then re-syncs the column widths.
        /// </summary>
        private void dtGridBuyTransactionView_Scroll(object sender, ScrollEventArgs e)
        {
            int firstDisplayedRowIndex = dtGridBuyTransactionView.FirstDisplayedScrollingRowIndex;

            if(e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                // The offset in pixels, so the totals line up also inside a column.
                dtGridBuyTransactionViewTotals.HorizontalScrollingOffset = dtGridBuyTransactionView.HorizontalScrollingOffset;
            }

            if (dtGridBuyTransactionViewTotals.VerticalScrollingOffset > 0)
            {
                dtGridBuyTransactionViewTotals.FirstDisplayedScrollingRowIndex = firstDisplayedRowIndex;
            }

            dtGridBuyTransactionViewTotals_Paint(sender, null);
        }

        private void dtGridBuyTransactionView_Paint(object sender, PaintEventArgs e)
        {
            PaintHeaders(e);
        }

        /// <summary>
        /// Hides the configured columns and copies each totals column's width from the main column
        /// of the same name; other handlers call it with null arguments.
        /// </summary>
        private void dtGridBuyTransactionViewTotals_Paint(object sender, PaintEventArgs e)
        {
            dtGridBuyTransactionViewTotals.ColumnsToHide.ForEach(fe => { 
                DataGridViewColumn col = dtGridBuyTransactionViewTotals.Columns[fe];
                
                if(col != null)
                {
                    col.Visible = false;
                }
            });

            foreach (DataGridViewColumn totalsColumn in dtGridBuyTransactionViewTotals.Columns)
            {
                DataGridViewColumn mainColumn = dtGridBuyTransactionView.Columns[totalsColumn.Name];
                if (mainColumn != null)
                {
                    totalsColumn.Width = mainColumn.Width;
                }
            }
        }

        /// <summary>
        /// Cancels edits on read-only totals columns and records the old text so CellEndEdit can
        /// tell whether the value changed.
        /// </summary>
        private void dtGridBuyTransactionViewTotals_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var dataGridView = (DataGridView)sender;
            if (ListReadOnlyTotalsColumns.Contains(dataGridView.Columns[e.ColumnIndex].Name))
            {
                e.Cancel = true;
            }
            else
            {
                InputValueTotals = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            }
        }

        /// <summary>
        /// Spreads an edited total over the lines, then recomputes costs and totals once.
        /// </summary>
        private void dtGridBuyTransactionViewTotals_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var dataGridView = (DataGridView)sender;
            object input = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

            if (!ListReadOnlyTotalsColumns.Contains(dataGridView.Columns[e.ColumnIndex].Name) && InputValueTotals != input.ToString() && decimal.TryParse(dataGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), out decimal value))
            {
                // The row index is kept in step with the DataTable enumeration: every line gets the
                // same percentage, so the order does not matter. A spread value is calculated on
                // the grid row of its own table row.
                int refRow = 0;
                string columnName = dataGridView.Columns[e.ColumnIndex].Name;
                if (columnName.Contains(_suffixPercentage))
                {
                    // Writes the same percentage to each table row, then recalculates that row's
                    // sibling columns through Calculation with forceValue on.
                    foreach (DataRow dr in DataTable.Rows)
                    {
                        dr[columnName] = value;
                        var columnIndex = dtGridBuyTransactionView.Columns.Cast<DataGridViewColumn>().FirstOrDefault(column => column.Name == columnName)?.Index;

                        if (columnIndex.HasValue)
                        {
                            Calculation(dtGridBuyTransactionView, new DataGridViewCellEventArgs(columnIndex.Value, refRow), false, false, true);
                        }
                        refRow++;
                    }
                }
                else
                {
                    decimal totalLines = DataTable.Rows.Cast<DataRow>().Sum(s => Convert.ToDecimal(s[ColumnTotalLine])); // Total de todas as linhas {E}{Total das linhas}
                    // 100 spread over line totals of 300 and 100 gives 75 and 25; a zero sum of
                    // line totals makes the division throw.
                    foreach (DataRow drRow in DataTable.Rows)
                    {
                        var percentage = ((Convert.ToDecimal(drRow[ColumnTotalLine])) / totalLines) * 100; // Percentagem de cada linha {Cx} = (({E}{Valor dessa Linha} / {Total das linhas}) * 100)
                        drRow[columnName] = value * (percentage / 100); // Valor Total * Percentagem de cada linha
                        
                        var columnIndex = dtGridBuyTransactionView.Columns.Cast<DataGridViewColumn>().FirstOrDefault(column => column.Name == columnName)?.Index;

                        if (columnIndex.HasValue)
                        {
                            // Finds the grid row bound to this table row, so a sorted grid still
                            // updates the right line.
                            Calculation(dtGridBuyTransactionView, new DataGridViewCellEventArgs(columnIndex.Value, dtGridBuyTransactionView.Rows.Cast<DataGridViewRow>().First(r => ((DataRowView)r.DataBoundItem).Row == drRow).Index), false, false, true);
                        }
                    }
                }

                // Runs once here because each Calculation call above had costs and totals turned
                // off.
                CalculateCosts(DataTable.Rows.Cast<DataRow>().ToList());
                CalculateTotals();
            }
        }
        #endregion
    }
}
