/*
 * Lets the user attach cost shares to an item, each tied to a supplier and a share type, given as
 * a fixed value or as a percentage of the unit price, and valid for a date range. Setting ItemID
 * or Document calls LoadInfoByItem, which rebuilds the grid's DataTable from the static
 * MySharingCostItemList (filled through ExtensibilityHelper), and CalculateSharingCostPrice writes
 * the total to the bottom label. bInsert_Click adds to both the DataTable and the list, while grid
 * deletions only touch the DataTable; ValidateLines reconciles the two before the item changes and
 * before SaveData upserts the list into the database. In document view the list is read from a buy
 * transaction instead of per item, and the shares carry no supplier or dates.
 */
using SmartBuy.Helpers;
using SmartBuy.Localization;
using SmartBuy.Models;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Core.Enums.DocumentsNavigation;
using SmartFramework.Core.Exceptions;
using SmartFramework.Core.Utilities.DataGridViewUtilities;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Helpers;
using SmartFramework.Sage50c.Interfaces;
using SmartFramework.Sage50c.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public partial class UserControlSharingCosts : UserControl
    {
        #region Properties

        /// <summary>
        /// Name of the hidden column holding the share type's own ItemID; unlike the other column
        /// names it is a fixed string, not taken from Global.
        /// </summary>
        private const string _TableCostSharingTypeItemID = "TableCostSharingTypeItemID";

        private bool _isNewDocument;
        private bool _isDocumentView;
        /// <summary>
        /// Setting true hides pTop, which holds the filters, the insert button and the grid itself;
        /// the supplier combo is reloaded whichever value is set.
        /// </summary>
        public bool IsDocumentView
        {
            get { return _isDocumentView; }
            set
            {
                pTop.Visible = !value;
                _isDocumentView = value;
                LoadSupplierComboBox();
            }
        }

        /// <summary>
        /// True shows the bottom panel with the total and the save button and disables supplier
        /// selection; false hides the panel but leaves cbSupplier.Enabled as it was.
        /// </summary>
        public bool IsNewDocument
        {
            get { return _isNewDocument; }
            set
            {
                _isNewDocument = value;
                pBottom.Visible = value;
                if (value)
                    cbSupplier.Enabled = !value;
            }
        }

        private string _document = string.Empty;
        /// <summary>
        /// Expects "document/serial/number" split on '/', e.g. "INV/A/15" gives _transDocument
        /// "INV", _transSerial "A" and _transDocNumber 15. Fewer than three parts throw
        /// IndexOutOfRangeException and a non-numeric third part makes Convert.ToInt64 throw; a
        /// null or empty value is stored without loading anything.
        /// </summary>
        public string Document
        {
            get => _document;
            set
            {
                _document = value;
                if (!string.IsNullOrEmpty(value))
                {
                    _transDocument = value.Split('/')[0];
                    _transSerial = value.Split('/')[1];
                    _transDocNumber = Convert.ToInt64(value.Split('/')[2]);
                    LoadInfoByItem();
                }
            }
        }


        private string _itemID;
        public string ItemID
        {
            get
            {
                return _itemID;
            }

            // ValidateLines runs while _itemID still names the previous item, so that item's grid
            // rows are folded into the shared list before LoadInfoByItem rebuilds the grid for the
            // new one. The typed value is cleared so it is not carried over.
            set
            {
                ValidateLines();
                _itemID = value;
                txSharingCostValueOrPercentage.Text = string.Empty;
                LoadSupplierComboBox();
                LoadInfoByItem();
            }
        }

        private double _unitPrice;

        public double UnitPrice
        {
            get
            {
                return _unitPrice;
            }

            // A price of 0 makes CalculateSharingCostPrice fall back to the item's sale price.
            set
            {
                _unitPrice = value;
                CalculateSharingCostPrice();
            }
        }


        /// <summary>
        /// Passed to the per-item loader and used by LoadInfoByItem to preselect cbSupplier; combo
        /// values are converted to double to compare with it.
        /// </summary>
        public double SupplierID;

        /// <summary>
        /// btnSave only raises this handler; SaveData is not called from within the control.
        /// </summary>
        public EventHandler Ev_BTN_Save;

        /// <summary>
        /// Stored values are per unit: LoadInfoByItem multiplies them by Quantity for the grid and
        /// ValidateLines divides grid values back. With value 2.5 and Quantity 4 the grid shows 10,
        /// and 10 / 4 returns 2.5. A Quantity of 0 makes that division throw DivideByZeroException
        /// when a value is set.
        /// </summary>
        public double Quantity { get; set; } = 1;

        /// <summary>
        /// Column names of the grid's DataTable; they also serve as headers for the columns
        /// ConfigureDataGridView does not rename.
        /// </summary>
        private string ColumnSupplier = Global.TableSupplier;

        private string ColumnSupplierText = Global.TableSupplierText;

        private string ColumnSupplierCurrencySymbol = Global.TableSupplierCurrencySymbol;

        private string ColumnCostSharingType = Global.TableCostSharingType;

        private string ColumnCostSharingTypeItemID = _TableCostSharingTypeItemID;

        private string ColumnCostSharingTypeText = Global.TableCostSharingTypeText;

        private string ColumnCostSharingValue = Global.TableCostSharingValue;

        private string ColumnCostSharingPercentage = Global.TableCostSharingPercentage;

        private string ColumnCostSharingDateStart = Global.TableCostSharingDateStart;

        private string ColumnCostSharingDateEnd = Global.TableCostSharingDateEnd;

        /// <summary>
        /// Name and button text of the delete column, which ConfigureDataGridView adds to the grid
        /// only, not to the DataTable.
        /// </summary>
        private string ColumnCostSharingDelete = Global.TableCostSharingDelete;

        /// <summary>
        /// Prefix of the total written to lbTotalSharingCost.
        /// </summary>
        private string LabelTotalCostSharing = Global.LabelTotalCostSharing;

        /// <summary>
        /// Items of cbSupplier: Value holds the SupplierID as a string and Text reads "ID name".
        /// </summary>
        List<ComboboxItem> listSupplier = new List<ComboboxItem>();

        /// <summary>
        /// Value 0 means a fixed value and 1 a percentage; bInsert_Click and ValidateBeforeSave
        /// branch on these numbers.
        /// </summary>
        List<ComboboxItem> listValueOrPercentage = new List<ComboboxItem>();

        /// <summary>
        /// Static, so every instance of the control works on the same list.
        /// LoadMySharingCostItemList replaces it on each LoadInfoByItem, bInsert_Click and
        /// ValidateLines add and remove entries, and SaveData writes it out; entries hold per-unit
        /// values.
        /// </summary>
        private static List<SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_Item> MySharingCostItemList = new List<SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_Item>();

        private DateTime _currentDate;
        /// <summary>
        /// Date handed to the per-item loader to pick the shares that apply.
        /// </summary>
        public DateTime CurrentDate
        {
            get => _currentDate;
            set { _currentDate = value; }
        }

        /// <summary>
        /// Parts of Document, used to read the transaction's shares and lines.
        /// </summary>
        private string _transDocument = string.Empty;
        private string _transSerial = string.Empty;
        private long _transDocNumber;

        /// <summary>
        /// Columns whose cells may be edited, checked in CellBeginEdit and CellParsing.
        /// ConfigureDataGridView appends on each call, so names may repeat, which Contains does not
        /// mind.
        /// </summary>
        private List<string> ListEditableColumns { get; set; } = new List<string>();

        /// <summary>
        /// Source of the engine, connection string and logger; every loader and event handler here
        /// dereferences it.
        /// </summary>
        public ISmartApp SmartApp { get; set; }

        /// <summary>
        /// Reads back the grid's DataSource as a DataTable; it is null until LoadTable has run,
        /// which ConvertData checks for.
        /// </summary>
        public DataTable DataTable
        {
            get => (DataTable)dtSharingCostItem.DataSource;
            set
            {
                dtSharingCostItem.DataSource = value;
            }
        }


        #endregion

        public UserControlSharingCosts()
        {
            InitializeComponent();
        }

        public UserControlSharingCosts(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// The order matters: LoadUserControl fills cbSharingCostTypeID, whose DataSource is read
        /// below; LoadTable installs a fresh empty table so rows are not duplicated; then the list
        /// is reloaded. The rows shown are the current item's entries when an item is set, the
        /// whole list in document view with a document, and none otherwise.
        /// </summary>
        public void LoadInfoByItem()
        {
            LoadUserControl();
            LoadTable();
            LoadMySharingCostItemList();

            var itemList = !string.IsNullOrEmpty(_itemID)
                ? MySharingCostItemList.Where(x => x.ItemID == _itemID).ToList()
                : (IsDocumentView && !string.IsNullOrEmpty(Document)) ? MySharingCostItemList : null;


            // Resolves each line's type description and type ItemID; a type missing from the
            // combo, such as one with an empty desig, leaves those cells null.
            var sharingCostTypeList = (List<UX_SD_Buy_SharingCost_Type>)cbSharingCostTypeID.DataSource;
            if (itemList != null && itemList.Count > 0)
            {
                DataRow dr = null;
                itemList.ForEach(line =>
                {
                    dr = DataTable.NewRow();
                    var sharingCostType = sharingCostTypeList.Where(w => Convert.ToInt32(w.id) == line.SharingCostTypeID).FirstOrDefault();
                    dr[ColumnSupplier] = line.SupplierID;
                    dr[ColumnSupplierText] = listSupplier.Where(w => Convert.ToInt32(w.Value) == line.SupplierID).FirstOrDefault()?.Text;
                    // Uses the supplier's currency symbol, falling back to the base currency
                    // symbol when the supplier or its currency lookup yields null.
                    dr[ColumnSupplierCurrencySymbol] = SmartApp.Engine.DSOCache.CurrencyProvider.GetCurrency(SmartApp.Engine.DSOCache.SupplierProvider.GetSupplier(Convert.ToInt32(line.SupplierID), false)?.CurrencyID, "")?.Symbol ?? SmartApp.Engine.SystemSettings.BaseCurrency.Symbol;
                    dr[ColumnCostSharingType] = line.SharingCostTypeID;
                    dr[ColumnCostSharingTypeItemID] = sharingCostType?.ItemID;
                    dr[ColumnCostSharingTypeText] = sharingCostType?.desig;
                    if (line.SharingCostValue != null)
                    {
                        // Shown as the line amount, e.g. a per-unit 1.5 with Quantity 3 shows 4.5.
                        dr[ColumnCostSharingValue] = (line.SharingCostValue * Convert.ToDecimal(Quantity));
                    }
                    if (line.SharingCostPercentage != null)
                    {
                        dr[ColumnCostSharingPercentage] = line.SharingCostPercentage;
                    }
                    if (line.DateStart != null)
                    {
                        dr[ColumnCostSharingDateStart] = line.DateStart;
                    }
                    if (line.DateEnd != null)
                    {
                        dr[ColumnCostSharingDateEnd] = line.DateEnd;
                    }

                    DataTable.Rows.Add(dr);
                });
                // Only recomputed when rows were added; with no rows the label keeps its previous
                // text.
                CalculateSharingCostPrice();
            }
            // Runs after LoadTable replaced the DataSource so formats, visibility and the delete
            // column are applied to the columns generated for the new table.
            ConfigureDataGridView();
            // Preselects the supplier whose value equals SupplierID; with no match SelectedItem
            // becomes null. The cast holds because LoadSupplierComboBox binds listSupplier.
            cbSupplier.SelectedItem = ((List<ComboboxItem>)cbSupplier.DataSource).Where(x => Convert.ToDouble(x.Value.ToString()) == SupplierID).FirstOrDefault();
            this.ActiveControl = btnSave;
            this.Refresh();
        }

        /// <summary>
        /// Upserts one row per supplier, item and cost type, then deletes stored rows of the
        /// current item that no longer appear in the shared list. A failure is logged and rethrown,
        /// and rows already saved stay saved.
        /// </summary>
        public void SaveData()
        {
            try
            {
                // Grid rows of the current item reach the list before anything is written.
                ValidateLines();
                List<UX_SD_Buy_SharingCost_Item> list = new List<UX_SD_Buy_SharingCost_Item>();

                using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
                {
                    MySharingCostItemList.ForEach(row =>
                    {
                        // Matching ignores dates, so two list entries with the same supplier, item
                        // and type but different periods end up as one stored row holding the
                        // later entry's values.
                        var item = dbContext.UX_SD_Buy_SharingCost_Item
                            .Where(line => line.SupplierID == row.SupplierID && line.ItemID == row.ItemID && line.SharingCostTypeID == row.SharingCostTypeID)
                            .FirstOrDefault();
                        if (item == null)
                            dbContext.UX_SD_Buy_SharingCost_Item.Add(new UX_SD_Buy_SharingCost_Item
                            {
                                DateEnd = row.DateEnd,
                                DateStart = row.DateStart,
                                ItemID = row.ItemID,
                                SharingCostPercentage = row.SharingCostPercentage,
                                SharingCostTypeID = row.SharingCostTypeID,
                                SharingCostTypeIDItemID = row.SharingCostTypeIDItemID,
                                SharingCostValue = row.SharingCostValue,
                                SupplierID = row.SupplierID,
                            });
                        else
                        {
                            item.SharingCostPercentage = row.SharingCostPercentage;
                            item.SharingCostValue = row.SharingCostValue;
                            item.DateStart = row.DateStart;
                            item.DateEnd = row.DateEnd;
                        }
                        // Committing per entry also makes a row added here visible to the lookup
                        // of a later entry with the same key.
                        dbContext.SaveChanges();
                    });

                    // Only stored rows of the current _itemID are candidates for removal. The
                    // first ToList loads them so the comparison against the in-memory list runs in
                    // memory.
                    dbContext.UX_SD_Buy_SharingCost_Item
                        .Where(line => line.ItemID == _itemID).ToList()
                        .Where(line => !MySharingCostItemList.Where(y => line.ItemID == y.ItemID && line.SupplierID == y.SupplierID && line.SharingCostTypeID == y.SharingCostTypeID).Any()).ToList()
                        .ForEach(line =>
                        {
                            dbContext.UX_SD_Buy_SharingCost_Item.Remove(line);
                            dbContext.SaveChanges();
                        });
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds entities from grid rows in Added state only; rows are added with Rows.Add and
        /// never accepted here, so this covers every row except those deleted, which have state
        /// Deleted. ItemID is always the current _itemID and values come back as shown, i.e.
        /// already multiplied by Quantity.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_Item> ConvertData()
        {
            List<UX_SD_Buy_SharingCost_Item> sharingCostItems = new List<UX_SD_Buy_SharingCost_Item>();
            if (DataTable != null)
            {
                DataTable.Select().Where(x => x.RowState == DataRowState.Added).ToList().ForEach((DataRow item) =>
                {
                    UX_SD_Buy_SharingCost_Item sharingCostItem = new UX_SD_Buy_SharingCost_Item();

                    if (item[ColumnSupplier] != null && item[ColumnCostSharingType] != null)
                    {
                        sharingCostItem.ItemID = _itemID;
                        sharingCostItem.SupplierID = Convert.ToInt64(item[ColumnSupplier]);
                        sharingCostItem.SharingCostTypeID = Convert.ToInt32(item[ColumnCostSharingType]);
                        // A row whose type has no ItemID holds DBNull, and ToString gives an empty
                        // string.
                        sharingCostItem.SharingCostTypeIDItemID = item[ColumnCostSharingTypeItemID].ToString();

                        if (item[ColumnCostSharingValue] != DBNull.Value)
                            sharingCostItem.SharingCostValue = Convert.ToDecimal(item[ColumnCostSharingValue]);
                        if (item[ColumnCostSharingPercentage] != DBNull.Value)
                            sharingCostItem.SharingCostPercentage = Convert.ToDecimal(item[ColumnCostSharingPercentage]);
                        if (item[ColumnCostSharingDateStart] != DBNull.Value)
                            sharingCostItem.DateStart = Convert.ToDateTime(item[ColumnCostSharingDateStart]);
                        if (item[ColumnCostSharingDateEnd] != DBNull.Value)
                            sharingCostItem.DateEnd = Convert.ToDateTime(item[ColumnCostSharingDateEnd]);

                        // Rebuilds the type from the row's own text, marked active, without a
                        // database lookup.
                        sharingCostItem.UX_SD_Buy_SharingCost_Type = new UX_SD_Buy_SharingCost_Type()
                        {
                            id = Convert.ToInt32(item[ColumnCostSharingType]),
                            desig = item[ColumnCostSharingTypeText].ToString(),
                            ItemID = item[ColumnCostSharingTypeItemID].ToString(),
                            active = true
                        };

                        sharingCostItems.Add(sharingCostItem);
                    }
                });
            }

            return sharingCostItems;
        }

        #region loaders
        /// <summary>
        /// Replaces the shared list wholesale, dropping any entries not yet saved.
        /// </summary>
        private void LoadMySharingCostItemList()
        {
            ExtensibilityHelper helper = new ExtensibilityHelper(SmartApp);
            if (IsDocumentView && !string.IsNullOrEmpty(Document))
            {
                // In document view the shared list holds the document's shares, once each; they
                // carry no supplier or dates.
                MySharingCostItemList = new List<UX_SD_Buy_SharingCost_Item>();
                helper.GetUXSDBuySharingCostBuyTransaction(_transDocument, _transSerial, _transDocNumber).ForEach(line =>
                {
                    MySharingCostItemList.Add(new UX_SD_Buy_SharingCost_Item
                    {
                        ItemID = line.ItemID,
                        SharingCostTypeID = line.SharingCostTypeID,
                        SharingCostValue = line.SharingCostValue,
                        SharingCostPercentage = line.SharingCostPercentage,
                    });
                });
            }
            else
                MySharingCostItemList = helper.GetUXSDBuySharingCostItem(_itemID, SupplierID, CurrentDate, IsNewDocument);
        }

        /// <summary>
        /// Fixed values are added as they are; otherwise the percentage is taken of the unit price.
        /// With unit price 20 and lines of value 4.5 and 10 %, the total is 4.5 + 2 = 6.5. In item
        /// mode the values come from the grid, already times Quantity, while percentages apply to
        /// one unit price.
        /// </summary>
        private void CalculateSharingCostPrice()
        {
            double totalAmount = 0;
            string currencySymbol = string.Empty;
            ExtensibilityHelper helper = new ExtensibilityHelper(SmartApp);
            if (IsDocumentView && !string.IsNullOrEmpty(Document))
            {
                var transactionDetails = helper.GetBuyTransactionDetails(_transDocument, _transSerial, _transDocNumber);

                helper.GetUXSDBuySharingCostBuyTransaction(_transDocument, _transSerial, _transDocNumber)
                    .ForEach(line =>
                    {
                        // A line with a null or zero value falls back to its percentage, and a
                        // null percentage converts to 0.
                        if ((line.SharingCostValue ?? 0) > 0)
                            totalAmount += Convert.ToDouble(line.SharingCostValue);
                        else
                        {

                            // The transaction line is matched by both ItemID and LineItemID, so
                            // the same item on two lines uses each line's own price.
                            var transactionDetailLine = transactionDetails.Where(x => x.ItemID == line.ItemID
                                && x.LineItemID == line.LineItemID)
                                .FirstOrDefault();

                            double unitPrice = transactionDetailLine.UnitPrice;

                            totalAmount += Convert.ToDouble(line.SharingCostPercentage) / 100 * unitPrice;
                        }
                    });
            }
            else
            {

                // Runs when no price has been supplied; the sale price is taken in the base
                // currency with both price arguments at 0, for this item only.
                double unitPrice = _unitPrice;
                if (_unitPrice == 0 && !string.IsNullOrEmpty(ItemID))
                {
                    unitPrice = SmartApp.Engine.DSOCache.ItemProvider.GetItemSalePrice(ItemID, 0, 0, SmartApp.Engine.SystemSettings.BaseCurrency).UnitPrice;
                }


                // Uses the grid rows rather than the shared list so edits and deletions show in
                // the total at once.
                ConvertData().ForEach(line =>
                {
                    // The symbol is taken from the first line's supplier only; lines of suppliers
                    // in other currencies are summed into the same figure under it.
                    if (string.IsNullOrEmpty(currencySymbol))
                        currencySymbol = SmartApp.Engine.DSOCache.CurrencyProvider.GetCurrency(SmartApp.Engine.DSOCache.SupplierProvider.GetSupplier(Convert.ToInt32(line.SupplierID), false)?.CurrencyID, "")?.Symbol ?? SmartApp.Engine.SystemSettings.BaseCurrency.Symbol;

                    if ((line.SharingCostValue ?? 0) > 0)
                        totalAmount += Convert.ToDouble(line.SharingCostValue);
                    else
                        totalAmount += Convert.ToDouble(line.SharingCostPercentage) / 100 * unitPrice;
                });
            }
            // The backslash makes the symbol's first character literal in the custom format, e.g.
            // 6.5 with "€" gives "6.5000 €". A zero or negative total prints "0.0000 " plus the
            // symbol; in document view no symbol is set.
            lbTotalSharingCost.Text = LabelTotalCostSharing + (totalAmount > 0 ? totalAmount.ToString("0.0000 \\" + currencySymbol) : "0.0000 " + currencySymbol);
        }

        /// <summary>
        /// Sets labels from Global, starts the period at the current date and ends it at a far-off
        /// default; MaxDate is raised before Value so that default is in range.
        /// </summary>
        public void LoadUserControl()
        {

            lbSharingCostPercentage.Text = Global.TableCostSharingValue + ":";

            lbSharingCostTypeID.Text = Global.TableCostSharingType + ":";
            lbSupplier.Text = Global.TableSupplier + ":";
            lbTypeOfValue.Text = Global.TableCostSharingTypeValue + ":";

            dtpDateStart.Value = new SQLUtility(SmartApp).GetCurrentDate();
            dtpDateEnd.MaxDate = DateTimePicker.MaximumDateTime;
            dtpDateEnd.Value = new DateTime(2099, 12, 31);

            LoadComboBox();
        }

        /// <summary>
        /// listValueOrPercentage is cleared first because the same list is refilled on every load.
        /// Types with an empty desig are left out of the type combo.
        /// </summary>
        private void LoadComboBox()
        {
            listValueOrPercentage.Clear();

            cbSharingCostTypeID.DataSource = new ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostType()
                .Where(x => !string.IsNullOrEmpty(x.desig))
                .ToList();
            cbSharingCostTypeID.ValueMember = "id";
            cbSharingCostTypeID.DisplayMember = "desig";

            listValueOrPercentage.Add(new ComboboxItem { Text = Global.TableCostSharingValue, Value = 0 });
            listValueOrPercentage.Add(new ComboboxItem { Text = Global.TableCostSharingPercentage, Value = 1 });
            cbValueOrPercentage.DataSource = listValueOrPercentage;

            LoadSupplierComboBox();
        }

        /// <summary>
        /// The first query collects the IDs of suppliers with a name and the second fetches those
        /// same suppliers, so the list equals all suppliers with a non-empty OrganizationName.
        /// </summary>
        private void LoadSupplierComboBox()
        {
            List<long> supplierIDsList = new List<long>();
            var helper = new ExtensibilityHelper(SmartApp);
            listSupplier.Clear();

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                dbContext.Suppliers
                    .Where(x => !string.IsNullOrEmpty(x.OrganizationName))
                    .ToList()
                    .ForEach(line => supplierIDsList.Add(line.SupplierID));

                dbContext.Suppliers
                          .Where(x => !string.IsNullOrEmpty(x.OrganizationName) && supplierIDsList.Contains(x.SupplierID))
                          .ToList()
                          .ForEach(supplier =>
                          {
                              listSupplier.Add(new ComboboxItem { Text = string.Format("{0} {1}", supplier.SupplierID, supplier.OrganizationName), Value = supplier.SupplierID.ToString() });
                          });
            }

            // Setting DataSource to null first makes the combo rebind to listSupplier, which is
            // the same list object cleared and refilled above.
            cbSupplier.DataSource = null;
            cbSupplier.DataSource = listSupplier;
            cbSupplier.DisplayMember = "Text";
            cbSupplier.ValueMember = "Value";
            cbSupplier.Refresh();
            // The first supplier is selected by default; LoadInfoByItem may then replace the
            // selection by SupplierID.
            if (listSupplier.Count > 0)
                this.cbSupplier.SelectedIndex = 0;
        }

        /// <summary>
        /// Supplier is stored as int, while entities use long; ConvertData widens it with
        /// Convert.ToInt64. Value and percentage are decimal, so either may be DBNull when the
        /// other is set.
        /// </summary>
        private DataTable GetDataTableSchema()
        {
            return new DataTable
            {
                Columns =
                {
                    { ColumnSupplier, typeof(int) },
                    { ColumnSupplierText, typeof(string) },
                    { ColumnSupplierCurrencySymbol, typeof(string) },
                    { ColumnCostSharingType, typeof(int) },
                    { ColumnCostSharingTypeItemID, typeof(string) },
                    { ColumnCostSharingTypeText, typeof(string) },
                    { ColumnCostSharingValue, typeof(decimal) },
                    { ColumnCostSharingPercentage, typeof(decimal) },
                    { ColumnCostSharingDateStart, typeof(DateTime) },
                    { ColumnCostSharingDateEnd, typeof(DateTime) }
                }
            };
        }

        /// <summary>
        /// A new table also discards pending row deletions of the old one.
        /// </summary>
        private void LoadTable()
        {
            DataTable = GetDataTableSchema();
        }
        #endregion

        #region events
        /// <summary>
        /// Rows cannot be added through the grid, only with bInsert; deletion is allowed outside
        /// document view.
        /// </summary>
        private void ConfigureDataGridView()
        {

            dtSharingCostItem.AllowUserToDeleteRows = !IsDocumentView;
            dtSharingCostItem.AllowUserToAddRows = false;

            // A composite format, not a plain one: CellFormatting passes it to string.Format with
            // the currency symbol appended.
            dtSharingCostItem.Columns[ColumnCostSharingValue].DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleRight,
                Format = "{0:0.0000} ",
            };

            // The backslash keeps % literal, so no scaling by 100 happens: 12.5 shows as "12.50
            // %".
            dtSharingCostItem.Columns[ColumnCostSharingPercentage].DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleRight,
                Format = "0.00 \\%",
            };

            dtSharingCostItem.Columns[ColumnSupplier].Visible = false;
            dtSharingCostItem.Columns[ColumnCostSharingType].Visible = false;
            dtSharingCostItem.Columns[ColumnCostSharingTypeItemID].Visible = false;
            dtSharingCostItem.Columns[ColumnSupplierText].HeaderText = Global.TableSupplier;
            dtSharingCostItem.Columns[ColumnSupplierCurrencySymbol].Visible = false;
            dtSharingCostItem.Columns[ColumnSupplierCurrencySymbol].HeaderText = Global.TableSupplierCurrencySymbol;

            dtSharingCostItem.Columns[ColumnCostSharingTypeText].HeaderText = Global.TableCostSharingType;

            // New documents take the current shares, so dates are neither shown nor asked for.
            if (IsNewDocument)
            {
                dtSharingCostItem.Columns[ColumnCostSharingDateStart].Visible = false;
                dtSharingCostItem.Columns[ColumnCostSharingDateEnd].Visible = false;
                pFilterDates.Visible = false;
            }


            // Added only if absent because this runs on every load and the added column outlives a
            // DataSource change.
            if (!dtSharingCostItem.Columns.Cast<DataGridViewColumn>().Any((DataGridViewColumn a) => a.Name == ColumnCostSharingDelete))
            {
                DataGridViewButtonColumn item = new DataGridViewButtonColumn()
                {
                    Name = ColumnCostSharingDelete,
                    Text = ColumnCostSharingDelete,
                    HeaderText = string.Empty,
                    UseColumnTextForButtonValue = true
                };
                dtSharingCostItem.Columns.Add(item);
            }

            ListEditableColumns.AddRange(new List<string> { ColumnCostSharingValue, ColumnCostSharingPercentage });

        }

        /// <summary>
        /// Syncs the shared list with the grid rows of the current item: grid rows missing from the
        /// list are added, with the shown line amount back per unit, and list entries missing from
        /// the grid are removed.
        /// </summary>
        private void ValidateLines()
        {
            // Grid rows as entities, with ItemID set to the current item.
            var rowList = ConvertData();

            rowList.Where(x => x.ItemID == _itemID && x.SupplierID == x.SupplierID
            && !MySharingCostItemList.Where(y => y.ItemID == _itemID && y.SupplierID == x.SupplierID).ToList().Contains(x))
                .ToList()
                .ForEach(row =>
                {
                    // ConvertData returns shown amounts, so 4.5 with Quantity 3 goes back as 1.5
                    // per unit.
                    row.SharingCostValue /= Convert.ToDecimal(Quantity);
                    MySharingCostItemList.Add(row);
                });

            // ToList before ForEach so entries are not removed from the list while it is
            // enumerated.
            MySharingCostItemList.Where(x => x.ItemID == _itemID && x.SupplierID == x.SupplierID
             && !rowList.Where(y => y.ItemID == _itemID && y.SupplierID == x.SupplierID).ToList().Contains(x))
               .ToList()
               .ForEach(row =>
               {
                   MySharingCostItemList.Remove(row);
               });
        }

        /// <summary>
        /// Adds one row to the grid and a matching per-unit entry to the shared list, then updates
        /// the total. Nothing is added when ValidateBeforeSave fails.
        /// </summary>
        private void bInsert_Click(object sender, EventArgs e)
        {
            var table = DataTable;
            var row = table.NewRow();

            var selectedSupplier = (ComboboxItem)cbSupplier.SelectedItem;
            var selectedCostSharingType = (UX_SD_Buy_SharingCost_Type)cbSharingCostTypeID.SelectedItem;
            var selectedValueOrPercentage = (ComboboxItem)cbValueOrPercentage.SelectedItem;


            // Validate before save
            if (!ValidateBeforeSave()) return;

            row[ColumnSupplier] = selectedSupplier.Value;
            row[ColumnSupplierText] = selectedSupplier.Text;
            row[ColumnSupplierCurrencySymbol] = SmartApp.Engine.DSOCache.CurrencyProvider.GetCurrency(SmartApp.Engine.DSOCache.SupplierProvider.GetSupplier(Convert.ToInt32(selectedSupplier.Value), false)?.CurrencyID, "")?.Symbol ?? SmartApp.Engine.SystemSettings.BaseCurrency.Symbol;
            row[ColumnCostSharingType] = selectedCostSharingType.id;
            row[ColumnCostSharingTypeItemID] = selectedCostSharingType.ItemID;
            row[ColumnCostSharingTypeText] = selectedCostSharingType.desig;
            // Dates are written out and parsed back with ExtensibilityHelper._dateFormat, so only
            // the parts that format holds are kept.
            row[ColumnCostSharingDateStart] = DateTime.ParseExact(dtpDateStart.Value.ToString(ExtensibilityHelper._dateFormat), ExtensibilityHelper._dateFormat, System.Globalization.CultureInfo.InvariantCulture);
            row[ColumnCostSharingDateEnd] = DateTime.ParseExact(dtpDateEnd.Value.ToString(ExtensibilityHelper._dateFormat), ExtensibilityHelper._dateFormat, System.Globalization.CultureInfo.InvariantCulture);
            // "." becomes "," before converting with the current culture, so "12.5" is read as
            // 12.5 where the comma is the decimal separator.
            var valueOrPercentage = Convert.ToDecimal(txSharingCostValueOrPercentage.Text.Replace(".", ","));
            // Value is a boxed int from LoadComboBox; only one of the two columns gets the number
            // and the other stays DBNull.
            switch (selectedValueOrPercentage.Value)
            {
                case 0:
                    if (!string.IsNullOrEmpty(txSharingCostValueOrPercentage.Text)) row[ColumnCostSharingValue] = valueOrPercentage;
                    break;
                case 1:
                    if (!string.IsNullOrEmpty(txSharingCostValueOrPercentage.Text)) row[ColumnCostSharingPercentage] = valueOrPercentage;
                    break;
            }

            // The typed number goes unchanged into both the grid row and the list entry below.
            table.Rows.Add(row);

            var myLine = new UX_SD_Buy_SharingCost_Item
            {
                ItemID = _itemID,
                SupplierID = Convert.ToInt64(selectedSupplier.Value),
                SharingCostTypeID = selectedCostSharingType.id,
                SharingCostTypeIDItemID = selectedCostSharingType.ItemID,
                DateStart = DateTime.ParseExact(dtpDateStart.Value.ToString(ExtensibilityHelper._dateFormat), ExtensibilityHelper._dateFormat, System.Globalization.CultureInfo.InvariantCulture),
                DateEnd = DateTime.ParseExact(dtpDateEnd.Value.ToString(ExtensibilityHelper._dateFormat), ExtensibilityHelper._dateFormat, System.Globalization.CultureInfo.InvariantCulture),
            };
            switch (selectedValueOrPercentage.Value)
            {
                case 0:
                    if (!string.IsNullOrEmpty(txSharingCostValueOrPercentage.Text)) myLine.SharingCostValue = valueOrPercentage;
                    break;
                case 1:
                    if (!string.IsNullOrEmpty(txSharingCostValueOrPercentage.Text)) myLine.SharingCostPercentage = valueOrPercentage;
                    break;
            }
            MySharingCostItemList.Add(myLine);

            DataTable = table;

            CalculateSharingCostPrice();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows one message: supplier,
        /// type, number format, percentage above 100, value not above 0, then overlap. For example,
        /// 150 as a percentage fails the 100 check; -5 fails the next one with the percentage or
        /// value wording. Empty text skips the two range checks.
        /// </summary>
        private bool ValidateBeforeSave()
        {
            bool valid = true;

            var selectedValueOrPercentage = (ComboboxItem)cbValueOrPercentage.SelectedItem;
            var selectedSupplier = (ComboboxItem)cbSupplier.SelectedItem;
            var selectedCostSharingType = (UX_SD_Buy_SharingCost_Type)cbSharingCostTypeID.SelectedItem;

            if (valid && cbSupplier.SelectedItem == null)
            {
                valid = false;
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorSelectSupplier, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }

            if (valid && cbSharingCostTypeID.SelectedItem == null)
            {
                valid = false;
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorSelectSharingCostType, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }

            if (valid && !SmartFramework.Core.Utilities.CurrencyUtility.ValueIsValid(txSharingCostValueOrPercentage.Text))
            {
                valid = false;
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorInvalidNumber, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }

            if (valid && !string.IsNullOrEmpty(txSharingCostValueOrPercentage.Text)
                && double.TryParse(txSharingCostValueOrPercentage.Text.Replace(".", ","), out double result)
                && result > 100 && (int)selectedValueOrPercentage.Value == 1)
            {
                valid = false;
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorPercentageValueCannotBeSuperiorTo100, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }

            else if (valid && !string.IsNullOrEmpty(txSharingCostValueOrPercentage.Text)
                && double.TryParse(txSharingCostValueOrPercentage.Text.Replace(".", ","), out double value)
                && value <= 0)
            {
                valid = false;
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice((int)selectedValueOrPercentage.Value == 1 ? Global.ErrorPercentageValueCannotBeLessTo0 : Global.ErrorValueValueCannotBeLessTo0, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }

            if (valid)
            {
                // Only the first row with the same supplier and type is compared; a matching row
                // with no dates makes the DateTime casts throw InvalidCastException.
                var existingLine = DataTable.AsEnumerable().ToList()
                    .Where(x =>
                    Convert.ToInt64(x[ColumnSupplier]) == Convert.ToInt64(selectedSupplier.Value)
                    && Convert.ToInt32(x[ColumnCostSharingType]) == selectedCostSharingType.id)?.FirstOrDefault();
                if (existingLine != null)
                {

                    var existingStartDate = (DateTime)existingLine[ColumnCostSharingDateStart];
                    var existingEndDate = (DateTime)existingLine[ColumnCostSharingDateEnd];

                    var newStartDate = DateTime.ParseExact(dtpDateStart.Value.ToString(ExtensibilityHelper._dateFormat), ExtensibilityHelper._dateFormat, System.Globalization.CultureInfo.InvariantCulture);
                    var newEndDate = DateTime.ParseExact(dtpDateEnd.Value.ToString(ExtensibilityHelper._dateFormat), ExtensibilityHelper._dateFormat, System.Globalization.CultureInfo.InvariantCulture);

                    // Detects an overlap when a new end point falls inside the existing period, or
                    // when the new range fully contains the old one, such as 1–31 against 10–20.
                    if ((newStartDate >= existingStartDate
                        && newStartDate <= existingEndDate)
                        || (newEndDate >= existingStartDate
                        && newEndDate <= existingEndDate)
                        || (newStartDate <= existingStartDate
                        && newEndDate >= existingEndDate))
                    {
                        SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorDatesIntercept, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
                        valid = false;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            Ev_BTN_Save?.Invoke(this, e);
        }

        /// <summary>
        /// A deleted row has state Deleted, so the ConvertData call inside
        /// CalculateSharingCostPrice leaves it out of the new total.
        /// </summary>
        private void dtSharingCostItem_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            CalculateSharingCostPrice();
        }

        /// <summary>
        /// Only value cells are reformatted, e.g. 4.5 with "€" shows "4.5000 €". A DBNull value
        /// gives an empty string, TryParse fails and the default formatting stays.
        /// </summary>
        private void dtSharingCostItem_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var dgv = (DataGridView)sender;
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && dgv.Columns[e.ColumnIndex].Name == ColumnCostSharingValue
                && double.TryParse(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString(), out double valueToFormat))
            {
                string currency = dgv.Rows[e.RowIndex].Cells[ColumnSupplierCurrencySymbol].Value.ToString();
                e.Value = string.Format(dgv.Columns[e.ColumnIndex].DefaultCellStyle.Format + currency, valueToFormat);
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Enter in the value box inserts just as the Inserir button does.
        /// </summary>
        private void txSharingCostValueOrPercentage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                bInsert_Click(sender, e);
            }
        }

        /// <summary>
        /// Supplier, type and date cells stay read-only; only the value and percentage columns
        /// accept edits.
        /// </summary>
        private void dtSharingCostItem_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var dgv = (DataGridView)sender;
            if (!ListEditableColumns.Contains(dgv.Columns[e.ColumnIndex].Name))
                e.Cancel = true;

        }

        /// <summary>
        /// Turns shown text back into a decimal, e.g. "4.5000 €" becomes "4,5000 " and parses to
        /// 4.5 where the comma is the decimal separator.
        /// </summary>
        private void dtSharingCostItem_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            var dgv = (DataGridView)sender;
            if (ListEditableColumns.Contains(dgv.Columns[e.ColumnIndex].Name))
            {
                string currency = dgv.Rows[e.RowIndex].Cells[ColumnSupplierCurrencySymbol].Value.ToString();
                decimal valueToParse;

                // Strips the currency symbol shown by CellFormatting and the percent sign, and uses
                // a comma as the decimal separator before parsing.
                if (!decimal.TryParse(e.Value.ToString().Replace(".", ",").Replace(currency, string.Empty).Replace("%", string.Empty), out valueToParse))
                {
                    // Parsing is handed back to the grid; its own conversion errors reach
                    // DataError.
                    e.ParsingApplied = false;
                    SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorInvalidNumber, VBA.VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
                    return;
                }
                e.Value = valueToParse;
                e.ParsingApplied = true;
            }
        }

        /// <summary>
        /// Conversion and commit errors from edited cells are absorbed here without the grid's own
        /// message; CellParsing already warned about unparsable text.
        /// </summary>
        private void dtSharingCostItem_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        #endregion

        /// <summary>
        /// Clicks on other columns and on the header row, whose index is -1, are ignored.
        /// </summary>
        private void dtSharingCostItem_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var senderGrid = (DataGridView)sender;
            if (e.ColumnIndex == senderGrid.Columns[ColumnCostSharingDelete].Index
                    && e.RowIndex >= 0
                )
            {
                // Deleting the bound row removes the grid row, which raises RowsRemoved and
                // recomputes the total. The shared list is synced later by ValidateLines.
                ((DataRowView)senderGrid.Rows[e.RowIndex].DataBoundItem).Row.Delete();
            }
        }
    }
}
