/*
 * Second step of an import wizard: a control that shows an imported DataTable read-only in a grid
 * and collects target document settings through an embedded document-config control. The document
 * type, series, salesman and payment properties read and write through to that control, and the
 * getters return null when a value is unset or fails to parse. LoadDataGrid should run after
 * DataTable, MappingFields and SmartApp are set: it binds the grid, styles the columns, fills the
 * group-by list from the bound columns, then passes SmartApp to the config control and loads it.
 */
using SmartBuy.Helpers;

using SmartFramework.Core.Models;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.Wizard.Import
{
    public class ProgressReport
    {
        public int Percent { get; set; }
        public string Message { get; set; }
        public string Stage { get; set; }
        public object ExtraData { get; set; }
    }

    public partial class ImportWizardFormPanel2 : UserControl
    {
        #region Propriedades

        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        public List<MappingField> MappingFields { get; set; }
        public List<MappingFieldFilter> MappingFieldsFilter { get; set; }
        public List<string> MappingFieldsDestination { get; private set; } = new List<string>();
        public string QuerySQLDefault { get; set; }
        public DataTable DataTable { get; set; }
        public string QuerySQL { get; set; }
        public bool ApplyQueryTop1 { get; set; }
        /// <summary>
        /// The value is turned into a string and parsed back, so anything not parsable as a long
        /// reads as null.
        /// </summary>
        public long? DocumentType { get { long val; return userControlDocConfig1.DocumentType.HasValue && long.TryParse(userControlDocConfig1.DocumentType.ToString(), out val) ? val : (long?)null; } set { userControlDocConfig1.DocumentType = value; } }
        public string TransDoc { get { return userControlDocConfig1.TransDoc; } set { userControlDocConfig1.TransDoc = value; } }
        public string TransSerial { get { return userControlDocConfig1.TransSerial; } set { userControlDocConfig1.TransSerial = value; } }
        /// <summary>
        /// Null when nothing is selected; yields the column Name (the ValueMember), not the header
        /// text.
        /// </summary>
        public string ColumnToGroupBy { get { return CbColumnToGroupBy.SelectedValue?.ToString(); } }
        /// <summary>
        /// Exposed as double but stored as long?, so the setter drops fractions: 12.7 is stored as
        /// 12.
        /// </summary>
        public double? SalesmanID { get { double val; return userControlDocConfig1.SalesmanID != null && double.TryParse(userControlDocConfig1.SalesmanID.ToString(), out val) ? val : (double?)null; } set { userControlDocConfig1.SalesmanID = (long?)value; } }
        /// <summary>
        /// A stored value above 32767 fails short.TryParse and reads as null.
        /// </summary>
        public short? PaymentID { get { short val; return userControlDocConfig1.PaymentID != null && short.TryParse(userControlDocConfig1.PaymentID.ToString(), out val) ? val : (short?)null; } set { userControlDocConfig1.PaymentID = value; } }

        #endregion

        #region Eventos

        public event EventHandler Finished;

        #endregion

        #region Construtores

        public ImportWizardFormPanel2()
        {
            InitializeComponent();
        }


        #endregion

        #region Métodos

        protected virtual void OnFinished()
        {
            Finished?.Invoke(this, EventArgs.Empty);
        }

        public void LoadDataGrid()
		{
            // With no table the config control is not loaded either.
            if (DataTable == null) return;
            this.dataGridView1.DataSource = this.DataTable;
            ExtensibilityHelper.LoadDataGridStyleWizard(DataTable, this.dataGridView1.Columns, MappingFields);


            CbColumnToGroupBy.DisplayMember = "Text";
            CbColumnToGroupBy.ValueMember = "Value";
            // Built after binding so the grid's columns exist; each item shows the header text and
            // keeps the column name.
            CbColumnToGroupBy.DataSource = dataGridView1.Columns
                .Cast<DataGridViewColumn>()
                .Select(c => new TextValueItem<string, string>(c.HeaderText, c.Name))
                .ToList();

            // SmartApp is assigned before LoadControl so the config control has it when it loads.
            userControlDocConfig1.SmartApp = this.SmartApp;
            userControlDocConfig1.LoadControl();
        }

        #endregion
    }
}
