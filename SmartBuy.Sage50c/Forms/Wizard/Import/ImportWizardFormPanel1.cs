/*
 * Fills a grid with candidate import rows for the profile chosen in the combo box and lets the
 * user tick, add and delete rows before the wizard goes on. Committing a profile reads the stored
 * profiles, keeps the matching settings in ProviderSettings and MappingFields, and passes its
 * query to LoadDataGrid. LoadDataGrid resolves filters and variables, runs the query, fills blank
 * cells with defaults and ticks every row. Added products go through the same default-filling, and
 * the DataTable property hands back only the ticked rows. Completed reports true after a
 * successful load and false after a failed load or once no rows are left; an early return in the
 * load raises nothing.
 */
using Newtonsoft.Json.Linq;
using S50cBO22;
using S50cCore22;
using S50cDL22;
using S50cSys22;
using S50cUtil22;
using SmartBuy.Helpers;
using SmartBuy.Localization;
using SmartBuy.Models;
using SmartBuy.Providers;
using SmartBuy.Sage50c.Components;
using SmartBuy.Sage50c.Interfaces;
using SmartFramework.Core.Interfaces;
using SmartFramework.Core.Models;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.Utilities;
using SmartFramework.Sage50c.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.Wizard.Import
{
    public partial class ImportWizardFormPanel1 : UserControl
    {
        #region --- Attributes ---
        /// <summary>
        /// Name of the unbound tick-box column; it is used both to create the column and to read
        /// each row's tick state.
        /// </summary>
        private const string _SelectRow = "SelectRow";
        #endregion

        #region --- Properties ---
        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        public App App { get; set; }
        public List<MappingField> MappingFields { get; set; }
        /// <summary>
        /// Each read builds a new table: Clone copies only the schema, then each ticked grid row's
        /// DataRow is copied in with ImportRow. A null tick cell counts as unticked, since
        /// Convert.ToBoolean(null) is false. The result is null while the grid is unbound.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                //! Returns the DataTable with the rows selected by the user to be imported
                if (dataGridView1.DataSource is not DataTable source)
                {
                    return null;
                }

                var clone = source.Clone();

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (Convert.ToBoolean(row.Cells[_SelectRow].Value) && row.DataBoundItem is DataRowView rowView)
                    {
                        clone.ImportRow(rowView.Row);
                    }
                }

                return clone;
            }
        }
        public Interfaces.IProviderSettings ProviderSettings { get; set; }
        #endregion

        #region --- Events ---
        /// <summary>
        /// Carries whether the panel has data ready; raised through OnCompleted.
        /// </summary>
        public event EventHandler<CompletionEventArgs> Completed;
        #endregion

        #region --- GUI ---
        public ImportWizardFormPanel1()
        {
            InitializeComponent();
        }
        #endregion

        #region --- Methods ---
        /// <summary>
        /// Runs in this order: check inputs, resolve filters, replace %%-delimited system
        /// variables, ask the user for SQL variables, query, fill defaults, bind, tick, style. The
        /// query result must have an ItemID column; without it the default-filling throws, which
        /// lands in the catch.
        /// </summary>
        private void LoadDataGrid(string querySQL, List<MappingField> mappingFields, List<MappingFieldFilter> mappingFieldsFilter, Color? colorCellReadyOnly = null)
        {
            bool isReady = false;

            try
            {
                if (string.IsNullOrEmpty(querySQL))
                {
                    MessageBox.Show(Global.ErrorNoQuery, SmartApp._appName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                if (mappingFields == null || mappingFields.Count == 0)
                {
                    MessageBox.Show(Global.ErrorNoMappingFields, SmartApp._appName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                //! Resolve Query Mapping Fields Filter
                var sqlUtility = new SQLUtility(SmartApp);
                sqlUtility.ResolveQueryMappingFieldsFilter(mappingFieldsFilter);

                //! Replaces system variables with their values
                querySQL = EventsProperties.ResolveSystemVariables(SmartApp, querySQL, "%%");

                //! Resolve SQL Variables From User Input
                var (success, sql) = SQLUtility.ResolveSqlVariablesFromUserInput(querySQL, false, mappingFieldsFilter);
                // An early return still runs the finally block below but raises no Completed.
                if (!success) { return; } //! User has canceled the SQL building, so just close the window

                //! Query
                var data = SmartApp.SageControllers.Query.DynamicSqlQueryV2(sql);

                // Defaults are written into the DataTable before binding, so the grid shows the
                // filled values from the start.
                foreach (DataRow row in data.Rows)
                {
                    ApplyDefaultValuesToRow(row, Convert.ToString(row["ItemID"]));
                }

                // The tick-box column is inserted at index 0 before binding, so the query's
                // columns are generated after it.
                AddColumnCheckbox();
                dataGridView1.DataSource = data;

                // Unbound cells only exist once rows are bound, so ticking has to follow the
                // DataSource assignment.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    row.Cells[_SelectRow].Value = true;
                }

                ExtensibilityHelper.LoadDataGridStyleWizard(data, dataGridView1.Columns, mappingFields, true, colorCellReadyOnly);

                isReady = true;
                OnCompleted(isReady);
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, ex.Message);
                MessageBox.Show(Global.ErrorGeneric, SmartApp._appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                OnCompleted(isReady);
            }
            finally
            {
                //! Disable buttons
                var enableButtons = DataTable?.Rows?.Count > 0;
                // enableButtons is true only when at least one row is ticked. An empty result, or
                // any failure before binding, leaves both buttons disabled.
                BAdd.Enabled = enableButtons;
                BDelete.Enabled = enableButtons;
            }
        }

        /// <summary>
        /// Does nothing if the column already exists. Freezing it at index 0 keeps it visible
        /// during horizontal scrolling.
        /// </summary>
        private void AddColumnCheckbox()
        {
            if (!dataGridView1.Columns.Contains(_SelectRow))
            {
                var selectRow = new DataGridViewCheckBoxColumn()
                {
                    Name = _SelectRow,
                    HeaderText = string.Empty,
                    Width = 35,
                    ReadOnly = false,
                    Frozen = true,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                };

                dataGridView1.Columns.Insert(0, selectRow);
            }
        }
        /// <summary>
        /// Opens the all-items quick search with the system's default warehouse, price line,
        /// language and discontinued flag. A picked item is passed to AddProductRow.
        /// </summary>
        private void ItemFind()
        {
            QuickSearch source = SmartApp.Engine.CreateQuickSearch(QuickSearchViews.quickSearchAllItemsView, false);
            QuickSearchDefaults searchDefaults = SmartApp.Engine.SystemSettings.QuickSearchDefaults;

            clsCollection parameters = new clsCollectionClass();
            parameters.add(searchDefaults.WarehouseID, "@WarehouseID");
            parameters.add(searchDefaults.PriceLineID, "@PriceLineID");
            parameters.add(searchDefaults.LanguageID, "@LanguageID");
            parameters.add(searchDefaults.DisplayDiscontinued, "@Discontinued");

            // The base currency parameter is the alternative currency's sale exchange when the
            // startup setting asks for it, otherwise the euro conversion rate.
            if (SmartApp.Engine.SystemSettings.StartUpInfo.UseItemSearchAlterCurrency)
            {
                parameters.add(SmartApp.Engine.SystemSettings.AlternativeCurrency.SaleExchange, "@ctxBaseCurrency");
            }
            else
            {
                parameters.add(searchDefaults.EuroConversionRate, "@ctxBaseCurrency");
            }

            source.Parameters = parameters;

            if (source.SelectValue(null)) //! Open the QuickSearch
            {
                var itemID = source.ValueSelectedString();

                //! Add row to DataGridView
                AddProductRow(itemID);
            }
        }
        private void AddProductRow(string itemID)
        {
            try
            {
                if (dataGridView1.DataSource is not DataTable sourceTable)
                {
                    MessageBox.Show(Global.InfoNoDataFound, Extender.MsgTitle);
                    return;
                }

                //! Get Item
                var response = SmartApp.SageControllers.Item.Get(itemID);
                // A non-OK status or empty payload, including a null response, ends with a
                // not-found message.
                if (response?.Status != HttpStatusCode.OK || response.Data == null)
                {
                    MessageBox.Show(Global.InfoItemNotFound, Extender.MsgTitle);
                    return;
                }

                // Parsed with the engine's own serializer; properties are then indexed by name,
                // and that lookup is case-sensitive.
                var item = (Item)JObject.Parse(response.Data.ToString()).ToObject<Item>(SmartApp.Engine.Serializer);
                var modelProps = item.GetType().GetProperties().ToDictionary(p => p.Name, p => p);

                //! Add DataRow
                DataRow newRow = sourceTable.NewRow();
                // Each column is filled from an Item property. A mapping found case-insensitively
                // by Destination tries the Destination name first, then the first alternative name
                // that is a property. Without a mapping, only an exact property name counts. For
                // example, a column mapped to Price with alternatives SalePrice and Price1, where
                // Item has only SalePrice, takes SalePrice. An unmatched column becomes DBNull and
                // is then filled by the defaults.
                foreach (DataColumn col in sourceTable.Columns)
                {
                    object value = null;
                    var map = App.MappingFieldAlternativeNames.FirstOrDefault(
                        m => m.Destination.Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase));

                    string propName = null;

                    if (map is not null)
                    {
                        if (modelProps.ContainsKey(map.Destination))
                        {
                            propName = map.Destination;
                        }
                        else
                        {
                            propName = map.AlternativeNames.FirstOrDefault(a => modelProps.ContainsKey(a));
                        }
                    }
                    else if (modelProps.ContainsKey(col.ColumnName))
                    {
                        propName = col.ColumnName;
                    }

                    if (propName != null)
                    {
                        value = modelProps[propName].GetValue(item);
                    }

                    // A value the column type cannot hold throws here and is reported by the
                    // catch.
                    newRow[col.ColumnName] = value ?? DBNull.Value;
                }

                ApplyDefaultValuesToRow(newRow, item.ItemID);

                // Ticked rows are captured as DataRow references before the table changes. Those
                // references survive AcceptChanges, so the Contains check below can match them.
                var tickedRows = dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => Convert.ToBoolean(r.Cells[_SelectRow].Value)).Select(r => (r.DataBoundItem as DataRowView)?.Row).ToList();
                tickedRows.Add(newRow);
                sourceTable.Rows.Add(newRow);
                sourceTable.AcceptChanges();
                // AcceptChanges resets the grid, which clears the tick-box column: the rows ticked
                // before are ticked again, and the added product is ticked like the loaded rows.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                    if (tickedRows.Contains((row.DataBoundItem as DataRowView)?.Row)) row.Cells[_SelectRow].Value = true;

                //! Scroll to new row
                dataGridView1.FirstDisplayedScrollingRowIndex = dataGridView1.Rows.Count - 1;
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, ex.Message);
                MessageBox.Show(Global.InfoErrorAddingProductRow, Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Only whole selected rows count. With cell selection, SelectedRows is empty and the
        /// warning is shown.
        /// </summary>
        private void DeleteRows()
        {
            bool wereRowsDeleted = true;

            if (dataGridView1.SelectedRows.Count == 0)
            {
                MessageBox.Show(Global.InfoPleaseSelectRowToDelete, Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //! Confirm deletion
            if (MessageBox.Show(Global.InfoAreYouSureYouWantToDeleteThisRow, Extender.MsgTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // Rows are processed from the highest index down. Deleting a row hides it from the
            // bound view and shifts the indexes after it; this order leaves the pending rows'
            // indexes unchanged.
            if (dataGridView1.DataSource is DataTable dataTable)
            {
                //! Delete rows from the table
                foreach (DataGridViewRow row in dataGridView1.SelectedRows.Cast<DataGridViewRow>().OrderByDescending(r => r.Index))
                {
                    if (row.IsNewRow)
                    {
                        // If the grid's placeholder new row is selected, it is skipped and
                        // AcceptChanges is not called. The other deleted rows then stay in the
                        // table in the Deleted state, hidden from the grid.
                        wereRowsDeleted = false; continue;
                    }

                    ((DataRowView)row.DataBoundItem).Row.Delete();
                }

                //! Accept the changes
                if (wereRowsDeleted)
                {
                    dataTable.AcceptChanges();
                }

                // The grid's own deletion event does not fire here: with no row left in the table
                // (rows marked deleted count as gone), the wizard is told it is not ready.
                if (dataTable.AsEnumerable().All(r => r.RowState == DataRowState.Deleted))
                {
                    OnCompleted(false);
                }
            }
        }
        /// <summary>
        /// Only blank cells are touched: null, DBNull, or an empty string in a string column. A
        /// default-value mapping matched case-insensitively by column name wins. Its
        /// DynamicValueProvider gets itemID; otherwise the stored Value is converted to the
        /// mapping's Type. Without a mapping, the column type decides: a decimal column holding
        /// DBNull gets 0d, and a boolean column stays DBNull.
        /// </summary>
        private void ApplyDefaultValuesToRow(DataRow row, string itemID = null)
        {
            if (row is null)
            {
                return;
            }

            foreach (DataColumn col in row.Table.Columns)
            {
                object currentValue = row[col];

                if (currentValue == null || currentValue == DBNull.Value || (col.DataType == typeof(string) && string.IsNullOrEmpty(currentValue.ToString())))
                {
                    object value = null;
                    var map = App.MappingFieldDefaultValues.FirstOrDefault(
                        m => m.Destination.Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase));

                    if (map is not null)
                    {
                        if (map.DynamicValueProvider is not null)
                        {
                            value = map.DynamicValueProvider(itemID);
                        }
                        else
                        {
                            value = Convert.ChangeType(map.Value, map.Type);
                        }
                    }
                    else if (col.DataType == typeof(string))
                    {
                        value = string.Empty;
                    }
                    else if (col.DataType == typeof(int) || col.DataType == typeof(long) || col.DataType == typeof(short))
                    {
                        value = 0;
                    }
                    else if (col.DataType == typeof(decimal) || col.DataType == typeof(double) || col.DataType == typeof(float))
                    {
                        value = 0d;
                    }
                    else if (col.DataType == typeof(DateTime))
                    {
                        value = DateTime.MinValue;
                    }
                    else
                    {
                        value = DBNull.Value;
                    }

                    row[col] = value;
                }
            }
        }
        /// <summary>
        /// Lets the hosting wizard put focus on the profile combo when this panel is shown.
        /// </summary>
        public void FocusOnFirstObject()
        {
            cbProfile.Focus();
        }
        #endregion

        #region --- Events ---
        /// <summary>
        /// Replaces the grid's default error dialog: the error is logged as a warning and the user
        /// is told to check the input.
        /// </summary>
        private void DataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            SmartApp.Logger.Warn(e.Exception, e.Exception.Message);
            MessageBox.Show(Global.InfoAnInvalidValueWasEnteredPleaseCheckYourInputAndTryAgain, Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            e.ThrowException = false;  // Do not throw exceptions
        }
        /// <summary>
        /// Lets numbers be typed with either ',' or '.' as the decimal point, whatever the culture.
        /// For example, "12,5" becomes 12.5m and is then converted to the column type; an int
        /// column gets 12, because decimal-to-int conversion rounds half to even. "1,234.5" turns
        /// into "1.234.5", which fails to parse, so the grid's own parsing is used. An int overflow
        /// is caught and the value is left unparsed.
        /// </summary>
        private void DataGridView1_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            Type columnType = dataGridView1.Columns[e.ColumnIndex].ValueType;

            // Checks that the type is numeric
            if (e.Value is not null && ExtensibilityHelper.IsNumericType(columnType))
            {
                // Convert the string using '.' as a decimal point, regardless of the system culture
                string rawValue = e.Value.ToString().Replace(',', '.');

                if (decimal.TryParse(rawValue, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out decimal numericValue))
                {
                    try
                    {
                        e.Value = Convert.ChangeType(numericValue, columnType);
                        e.ParsingApplied = true;
                    }
                    catch
                    {
                        e.ParsingApplied = false; // Keep the original value if the conversion fails
                    }
                }
            }
        }
        /// <summary>
        /// Goes through the DataTable property, which rebuilds a table of ticked rows on each read.
        /// The panel therefore reports not-ready as soon as no ticked row remains.
        /// </summary>
        private void DataGridView1_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (DataTable is not null && DataTable.AsEnumerable().Count(r => r.RowState != DataRowState.Deleted) == 0)
            {
                OnCompleted(false);
            }
        }
        #endregion

        #region --- GUI ---
        /// <summary>
        /// The profile list is refreshed on each load before focus is set.
        /// </summary>
        private void ImportWizardFormPanel1_Load(object sender, EventArgs e)
        {
            cbProfile.RefreshProfiles();
            cbProfile.Focus();
        }
        /// <summary>
        /// Clearing the columns along with the source makes the tick-box column be recreated and
        /// the new profile's columns be generated from scratch. Early returns here leave the grid
        /// empty without raising Completed.
        /// </summary>
        private void cbProfile_SelectionChangeCommitted(object sender, EventArgs e)
        {
            //! Empty DataView
            dataGridView1.DataSource = null;
            dataGridView1.Columns.Clear();

            //! Profile selected
            if (cbProfile.SelectedItem is null)
            {
                MessageBox.Show(Global.ErrorNoProfileSelected, SmartApp._appName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            //! Get Profiles
            var helper = new ExtensibilityHelper(SmartApp);
            var profileContainer = helper.ReadProfilesDataBase();
            if (profileContainer is null)
            {
                MessageBox.Show(Global.ErrorNoProfileContainer, SmartApp._appName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            //! Get ProviderSettings for the selected profile
            Interfaces.IProviderSettings providerSettings = profileContainer.Profiles.FirstOrDefault(p => p.ProfileName == cbProfile.Text);
            if (providerSettings == null)
            {
                MessageBox.Show(Global.ErrorNoProfileFound, SmartApp._appName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            //! Get SQL Query and MappingFields from the selected profile
            var settings = (Default)providerSettings;

            // Both are stored before loading, so they hold the chosen profile's settings even if
            // the load then fails.
            ProviderSettings = settings;
            MappingFields = settings.MappingFields;

            LoadDataGrid(settings.QuerySQL, settings.MappingFields, settings.MappingFieldsFilter, settings.ColorCellReadyOnly);
        }
        private void BAdd_Click(object sender, EventArgs e)
        {
            ItemFind();
        }
        private void BDelete_Click(object sender, EventArgs e)
        {
            DeleteRows();
        }
        private void DataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled keeps the grid from deleting rows itself, so the Delete key
            // also goes through the confirmation in DeleteRows.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                DeleteRows();
            }
        }
        /// <summary>
        /// Protected virtual so a derived panel can change how readiness is raised.
        /// </summary>
        protected virtual void OnCompleted(bool isReady)
        {
            // Raise the event
            Completed?.Invoke(this, new CompletionEventArgs(isReady));
        }
        /// <summary>
        /// Clicking the tick-box header unticks every row if any row is ticked, and otherwise ticks
        /// them all. For example, with three rows and one ticked, the first click clears all three
        /// and a second click ticks all three.
        /// </summary>
        private void DataGridView1_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (dataGridView1.Columns[e.ColumnIndex].Name == _SelectRow)
            {
                bool checkAll = true;

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (Convert.ToBoolean(row.Cells[_SelectRow].Value))
                    {
                        checkAll = false; break;
                    }
                }

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    row.Cells[_SelectRow].Value = checkAll;
                }
            }
        }
        #endregion
    }
}
