/*
 * Edits the sharing-cost notes of one buy transaction: a grid holds one memo per sharing-cost
 * type, and an HTML editor holds a general memo. Assigning Document parses the transaction key and
 * runs LoadForm, which builds the grid table, adds a row for every type, creates the editor and
 * fills the memos from saved data. The saved general memo waits in HtmlContent until the editor
 * reports ready. GetDataToSave reads the grid and the editor back into records keyed by the same
 * transaction.
 */
using SmartBuy.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public partial class UserControlBuyTransactionObservations : UserControl
    {
        /// <summary>
        /// The three parts of the transaction key are set by the Document setter and stamped on
        /// every record loaded or returned.
        /// </summary>
        private long _transDocNumber;

        private string _transDocument = string.Empty;

        private string _transSerial = string.Empty;

        public UserControlBuyTransactionObservations()
        {
            InitializeComponent();
        }

        public UserControlBuyTransactionObservations(SmartFramework.Sage50c.Interfaces.ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;
        }

        #region Properties

        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        public string Document
        {
            set
            {
                // The value is split on '-' into document, serial and number, so "FC-A-12" gives
                // "FC", "A" and 12. It needs at least three parts, and the third must parse as a
                // long.
                _transDocument = value.Split('-')[0];
                _transSerial = value.Split('-')[1];
                _transDocNumber = Convert.ToInt64(value.Split('-')[2]);

                // LoadForm binds a brand-new table, so each assignment discards the rows and memos
                // shown before.
                LoadForm();
            }
        }

        public string HtmlContent { get; private set; }
        private System.Timers.Timer HtmlContentTimer { get; set; } = new System.Timers.Timer() { Interval = 1 };
        /// <summary>
        /// These names are the DataTable's column names and also, through the grid's generated
        /// columns, the keys that ConfigureDataGridView looks up.
        /// </summary>
        private string ColumnSharingCostTypeID { get; } = "ID";

        private string ColumnSharingCostTypeDescription { get; } = "Tipo";

        private string ColumnSharingCostTypeMemo { get; } = "Memo";

        #endregion Properties

        public Tuple<List<SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_BuyTransaction_Info_Type>, SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_BuyTransaction_Info_Total> GetDataToSave()
        {
            // One record is made per grid row, in row order. A row whose memo cell is DBNull
            // yields an empty Memo, since DBNull converts to an empty string.
            var newListUX_SD_Buy_SharingCost_BuyTransaction_Info_Type = new List<SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_BuyTransaction_Info_Type>();

            ((DataTable)dtGridBuyTransactionViewTypes.DataSource).Rows.Cast<DataRow>().ToList().ForEach(fe => newListUX_SD_Buy_SharingCost_BuyTransaction_Info_Type.Add(new SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_BuyTransaction_Info_Type
            {
                TransDocument = _transDocument,
                TransSerial = _transSerial,
                TransDocNumber = _transDocNumber,
                SharingCostTypeID = (int)fe[ColumnSharingCostTypeID],
                Memo = fe[ColumnSharingCostTypeMemo].ToString()
            }));

            // The general memo is read from the editor itself, not from HtmlContent, so edits made
            // in the editor are included.
            var uX_SD_Buy_SharingCost_BuyTransaction_Info_Total = new SmartFramework.Sage50c.EF.UX_SD_Buy_SharingCost_BuyTransaction_Info_Total
            {
                TransDocument = _transDocument,
                TransSerial = _transSerial,
                TransDocNumber = _transDocNumber,
                Memo = htmlEditor1.HtmlContent,
                Observations = string.Empty
            };

            return Tuple.Create(newListUX_SD_Buy_SharingCost_BuyTransaction_Info_Type, uX_SD_Buy_SharingCost_BuyTransaction_Info_Total);
        }

        public void LoadDocumentData()
        {
            var extensibility = new ExtensibilityHelper(SmartApp);

            // These are the saved entries for this transaction. Each grid row takes the Memo of
            // the first entry with its type ID, or null when none matches.
            var dataTypes = extensibility.GetUXSDBuySharingCostBuyTransactionInfoType(_transDocument, _transSerial, _transDocNumber);
            var dataTotal = extensibility.GetUXSDBuySharingCostBuyTransactionInfoTotal(_transDocument, _transSerial, _transDocNumber);
            ((DataTable)dtGridBuyTransactionViewTypes.DataSource).Rows.Cast<DataRow>().ToList().ForEach(fe => fe[ColumnSharingCostTypeMemo] = dataTypes.FirstOrDefault(fod => fod.SharingCostTypeID == (int)fe[ColumnSharingCostTypeID])?.Memo);

            // The memo is kept here rather than shown, because the editor may not be ready yet;
            // the timer started by OnBrowserReady pushes it in later.
            HtmlContent = dataTotal?.Memo;
        }

        private void LoadListSharingCost()
        {
            var extensibility = new ExtensibilityHelper(SmartApp);
            var dataList = extensibility.GetUXSDBuySharingCostType();
            var dataTable = (DataTable)dtGridBuyTransactionViewTypes.DataSource;

            // Only the ID and description are filled here; Memo stays empty until LoadDocumentData
            // runs.
            dataList.ForEach(fe =>
            {
                var dataRow = dataTable.NewRow();

                dataRow[ColumnSharingCostTypeID] = fe.id;
                dataRow[ColumnSharingCostTypeDescription] = fe.desig;

                dataTable.Rows.Add(dataRow);
            });
        }

        /// <summary>
        /// The order matters. The table must be bound before rows are added, the rows must exist
        /// before memos are matched to them, and the grid columns generated from the table must
        /// exist before they are styled.
        /// </summary>
        private void LoadForm()
        {
            LoadTable();
            LoadListSharingCost();
            LoadWebBrowser();
            LoadDocumentData();
            ConfigureDataGridView();
        }

        private void LoadWebBrowser()
        {
            htmlEditor1.CreateEditor();
        }

        private DataTable GetDataTableSchema()
        {
            return new DataTable
            {
                Columns =
                {
                    {ColumnSharingCostTypeID, typeof(int)},
                    {ColumnSharingCostTypeDescription, typeof(string)},
                    {ColumnSharingCostTypeMemo, typeof(string)},
                }
            };
        }

        private void ConfigureDataGridView()
        {
            dtGridBuyTransactionViewTypes.Columns.Cast<DataGridViewColumn>().ToList().ForEach(column =>
            {
                column.HeaderCell.Style.BackColor = ColorTranslator.FromHtml("#51534A");
                column.HeaderCell.Style.ForeColor = Color.White;
            });

            // With table-wide autosizing off, Description keeps its fixed 200 width and Memo fills
            // the rest. The ID column is hidden, but its values stay in the rows for saving.
            dtGridBuyTransactionViewTypes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            dtGridBuyTransactionViewTypes.Columns[ColumnSharingCostTypeID].Visible = false;
            dtGridBuyTransactionViewTypes.Columns[ColumnSharingCostTypeMemo].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dtGridBuyTransactionViewTypes.Columns[ColumnSharingCostTypeDescription].Width = 200;
        }

        private void LoadTable()
        {
            dtGridBuyTransactionViewTypes.DataSource = GetDataTableSchema();
        }

        /// <summary>
        /// The saved HTML is held in HtmlContent and pushed into the editor only after the browser
        /// reports ready. A one-shot 1 ms timer sets it on this control's thread, and it stops
        /// itself on the first tick. The Elapsed handler is added once, however often the editor
        /// reports ready.
        /// </summary>
        private void htmlEditor1_OnBrowserReady(object sender, EventArgs e)
        {
            HtmlContentTimer.SynchronizingObject = this;
            HtmlContentTimer.Enabled = true;
            HtmlContentTimer.Elapsed -= HtmlContentTimer_Elapsed;
            HtmlContentTimer.Elapsed += HtmlContentTimer_Elapsed;

            HtmlContentTimer.Start();
        }

        private void HtmlContentTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            HtmlContentTimer.Stop();
            HtmlContentTimer.Enabled = false;

            htmlEditor1.HtmlContent = HtmlContent;
        }
    }
}
