// Stand-in for SmartFramework's views: combos over the stand-in tables, the configurable grid,
// the progress control that runs work on a worker, and the query builder.
using CustomDataGridView.Lib.Models;
using S50cDL22;
using SmartFramework.Core.Models;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CustomDataGridView.Lib.Models
{
    public class DataGridViewConfiguration
    {
        public List<DataGridViewConfigurationColumn> Columns { get; set; } = new List<DataGridViewConfigurationColumn>();
    }

    /// <summary>How one bound column shows: header, width, order, visibility, read-only, format and alignment.</summary>
    public class DataGridViewConfigurationColumn
    {
        public string ColumnName { get; set; }
        public string HeaderText { get; set; }
        public int? Width { get; set; }
        public int? DisplayIndex { get; set; }
        public bool Visible { get; set; } = true;
        public bool ReadOnly { get; set; }
        public string Format { get; set; }
        public string Type { get; set; }
        public DataGridViewContentAlignment? Aligment { get; set; }
        public FontStyle? FontStyle { get; set; }
    }
}

namespace SmartFramework.Sage50c.Views.Component
{
    /// <summary>A combo of value/text pairs read from the database; Load fills it.</summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        bool loadOnInitialize;

        public bool AddEmptyLine { get; set; }
        public string AddEmptyLineText { get; set; } = string.Empty;
        public object AddEmptyLineValue { get; set; } = -1;

        public bool LoadOnInitialize
        {
            get => loadOnInitialize;
            set { loadOnInitialize = value; if (value && Core.AppHelpers.SmartApp != null) Load(); }
        }

        /// <summary>The query whose first column is the value and second the text; none leaves the items to the subclass.</summary>
        protected virtual string Sql => null;

        protected virtual bool Keep(DataRow row) => true;

        public void Load()
        {
            if (Sql == null) return;
            var items = new List<ComboboxItem>();
            if (AddEmptyLine) items.Add(new ComboboxItem { Text = AddEmptyLineText, Value = AddEmptyLineValue });
            items.AddRange(Database.Query(Sql).Rows.Cast<DataRow>().Where(Keep).Select(r => new ComboboxItem { Value = r[0], Text = Convert.ToString(r[1]) }));
            DataSource = null;
            DisplayMember = nameof(ComboboxItem.Text);
            ValueMember = nameof(ComboboxItem.Value);
            DataSource = items;
        }
    }

    /// <summary>A grid that applies its DefaultDataGridViewConfiguration to the bound columns, hides and
    /// bolds the named columns and accepts only numbers in the validated ones.</summary>
    public class DataGridView : System.Windows.Forms.DataGridView
    {
        public DataGridView() { }
        public DataGridView(IContainer container) { container?.Add(this); }

        public List<string> ColumnsToBold { get; set; } = new List<string>();
        public List<string> ColumnsToHide { get; set; } = new List<string>();
        public List<string> ColumnsToValidateOnlyCurrency { get; set; } = new List<string>();
        public List<string> ColumnsToValidateOnlyNumber { get; set; } = new List<string>();
        public List<string> ColumnsToValidateOnlyPercentage { get; set; } = new List<string>();
        public NumberFormatInfo CustomFormatInfo { get; set; }
        public DataGridViewConfiguration DefaultDataGridViewConfiguration { get; set; }
        public object DefaultDataGridViewSettings { get; set; }
        public string DefaultDataGridViewSettingsJSON { get; set; }
        /// <summary>The text being typed in the current cell.</summary>
        public string InputValue { get; set; }
        public bool TopLeftButtonVisible { get; set; }
        public int TopLeftButtonWidth { get; set; }
        public short WorkstationID { get; set; }

        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            foreach (var setting in DefaultDataGridViewConfiguration?.Columns ?? new List<DataGridViewConfigurationColumn>())
            {
                var column = Columns[setting.ColumnName];
                if (column == null) continue;
                column.HeaderText = setting.HeaderText ?? column.HeaderText;
                if (setting.Width > 0) column.Width = setting.Width.Value;
                if (setting.DisplayIndex >= 0 && setting.DisplayIndex < Columns.Count) column.DisplayIndex = setting.DisplayIndex.Value;
                column.Visible = setting.Visible;
                column.ReadOnly = setting.ReadOnly;
                if (setting.Format != null) column.DefaultCellStyle.Format = setting.Format;
                if (setting.Aligment.HasValue) column.DefaultCellStyle.Alignment = setting.Aligment.Value;
                if (setting.FontStyle.HasValue) column.DefaultCellStyle.Font = new Font(Font, setting.FontStyle.Value);
            }
            foreach (DataGridViewColumn column in Columns)
            {
                if (ColumnsToHide?.Contains(column.Name) == true) column.Visible = false;
                if (ColumnsToBold?.Contains(column.Name) == true) column.DefaultCellStyle.Font = new Font(Font, FontStyle.Bold);
                if (CustomFormatInfo != null) column.DefaultCellStyle.FormatProvider = CustomFormatInfo;
            }
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);
            e.Control.TextChanged -= EditingTextChanged;
            e.Control.TextChanged += EditingTextChanged;
        }

        void EditingTextChanged(object sender, EventArgs e) => InputValue = ((Control)sender).Text;

        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            var name = Columns[e.ColumnIndex].Name;
            var numeric = new[] { ColumnsToValidateOnlyCurrency, ColumnsToValidateOnlyNumber, ColumnsToValidateOnlyPercentage }.Any(list => list?.Contains(name) == true);
            var text = Convert.ToString(e.FormattedValue);
            if (numeric && text.Length > 0 && !decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _)) e.Cancel = true;
            base.OnCellValidating(e);
        }
    }
}

namespace SmartFramework.Sage50c.Views.Component.Sage
{
    using ComboBox = Views.Component.ComboBox;

    public class ComboBoxDocumentType : ComboBox
    {
        public List<long> DocumentTypes { get; set; }
        protected override string Sql => "SELECT DocumentTypeID, Description FROM DocumentType ORDER BY DocumentTypeID";
        protected override bool Keep(DataRow row) => DocumentTypes == null || DocumentTypes.Contains(Convert.ToInt64(row[0]));
    }

    public class ComboBoxTransDocument : ComboBox
    {
        public List<long> DocumentTypes { get; set; }
        public int PhysicalQtyRuleDifferentThan { get; set; } = -1;
        public int TransactionNatureID { get; set; } = -1;
        protected override string Sql => "SELECT TransDocument, Description, TransDocType FROM Document ORDER BY TransDocument";
        protected override bool Keep(DataRow row) => DocumentTypes == null || DocumentTypes.Contains(Convert.ToInt64(row[2]));
    }

    public class ComboBoxTransSerial : ComboBox
    {
        protected override string Sql => "SELECT TransSerial, Description FROM DocumentSerial ORDER BY TransSerial";
    }

    public class ComboBoxSalesman : ComboBox
    {
        protected override string Sql => "SELECT SalesmanID, Name FROM Salesman ORDER BY SalesmanID";
    }

    public class ComboBoxPayment : ComboBox
    {
        protected override string Sql => "SELECT PaymentID, Description FROM Payment ORDER BY PaymentID";
    }

    public class ComboBoxSupplier : ComboBox
    {
        protected override string Sql => "SELECT SupplierID, OrganizationName FROM Supplier ORDER BY SupplierID";
    }

    /// <summary>A tick-box combo whose items are documents.</summary>
    public class CheckBoxComboBoxCustomer : PresentationControls.CheckBoxComboBox
    {
        public List<double> SelectedItems { get; set; } = new List<double>();
    }
}

namespace SmartFramework.Sage50c.Views.UserControls
{
    /// <summary>A progress bar with a status line.</summary>
    public class ProgressBarUserControl : UserControl
    {
        readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top, Step = 1 };
        readonly Label label = new Label { Dock = DockStyle.Fill };

        public ProgressBarUserControl()
        {
            Controls.Add(label);
            Controls.Add(bar);
        }

        public void ProgressBarSetMaximum(int maximum) => bar.Maximum = maximum;
        public void ProgressBarSetValue(int value) => bar.Value = Math.Min(value, bar.Maximum);
        public void ProgressBarStepIncrement() { if (bar.Value < bar.Maximum) bar.PerformStep(); }
        public void LabelStatusProcessMessage(string message) => label.Text = message;
    }

    /// <summary>Runs ExecuteFunction on a worker with a cancellation token; InvokeAction runs on the UI thread.</summary>
    public class UserControlProgressBarFinal : UserControl
    {
        public UserControlProgressBarFinal()
        {
            progressBarUserControl1 = new ProgressBarUserControl { Dock = DockStyle.Fill };
            Controls.Add(progressBarUserControl1);
        }

        public ISmartApp SmartApp { get; set; } = Core.AppHelpers.SmartApp;
        public int ProgressBarMaximum { get; set; }
        public bool Success { get; set; }
        public ProgressBarUserControl progressBarUserControl1;
        public event EventHandler ProcessFinished;

        public virtual void ExecuteFunction(CancellationToken cancellationToken) { }

        public Task Start() => Task.Run(() => ExecuteFunction(new CancellationTokenSource().Token));

        protected void InvokeAction(Action action)
        {
            if (InvokeRequired) Invoke(action);
            else action();
        }

        protected void RaiseProcessFinished() => ProcessFinished?.Invoke(this, EventArgs.Empty);
    }
}

namespace SmartFramework.Sage50c.Views
{
    /// <summary>Edits a query, its column mapping and its @ filters; empty values take the defaults.</summary>
    public class QueryBuilderUserControl : UserControl
    {
        readonly TextBox sql = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9) };
        readonly System.Windows.Forms.DataGridView mapping = new System.Windows.Forms.DataGridView { Dock = DockStyle.Bottom, Height = 150 };
        readonly System.Windows.Forms.DataGridView filters = new System.Windows.Forms.DataGridView { Dock = DockStyle.Bottom, Height = 120 };
        BindingList<MappingField> mappingFields = new BindingList<MappingField>();
        BindingList<MappingFieldFilter> mappingFieldsFilter = new BindingList<MappingFieldFilter>();

        public QueryBuilderUserControl()
        {
            Controls.Add(sql);
            Controls.Add(filters);
            Controls.Add(mapping);
            mapping.DataSource = mappingFields;
            filters.DataSource = mappingFieldsFilter;
        }

        public ISmartApp SmartApp { get; set; }
        public bool ApplyQueryTop1 { get; set; }
        public DialogResult DialogResult { get; set; }
        public object DummyData { get; set; }
        public bool ShowBottomPanel { get; set; }
        public bool UsePromptVars { get; set; }
        public string QuerySQLDefault { get; set; }
        public List<MappingFieldFilter> MappingFieldsFilterDefault { get; set; }

        public string QuerySQL
        {
            get => sql.Text;
            set => sql.Text = string.IsNullOrEmpty(value) ? QuerySQLDefault : value;
        }

        public List<MappingField> MappingFields
        {
            get => mappingFields.ToList();
            set => mapping.DataSource = mappingFields = new BindingList<MappingField>(value?.ToList() ?? new List<MappingField>());
        }

        public List<MappingFieldFilter> MappingFieldsFilter
        {
            get => mappingFieldsFilter.ToList();
            set => filters.DataSource = mappingFieldsFilter = new BindingList<MappingFieldFilter>((value ?? MappingFieldsFilterDefault)?.ToList() ?? new List<MappingFieldFilter>());
        }
    }
}
