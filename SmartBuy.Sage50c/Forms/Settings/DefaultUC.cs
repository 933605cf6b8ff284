/*
 * Shows one saved profile on a settings page and turns it back into a Default object, with
 * document defaults in one panel and Sage 50 field mappings in a query builder below it.
 * LoadControl hands SmartApp to the document panel and selects the engine defaults. LoadSettings
 * then overwrites those selections from JSON, but it only stores the mapping lists and SQL in
 * private properties. The Load event later passes those stored values to the query builder.
 * LoadSettings must therefore run before the control is first shown. LoadControl must run before
 * LoadSettings, because it sets TransDoc and TransSerial itself and would replace the saved ones.
 */
using S50cSys22;
using SmartBuy.Providers;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SmartBuy.Sage50c.Components;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Drawing;

namespace SmartBuy.Sage50c.Forms.Settings
{
    /// <summary>
    /// Settings page for one profile. LoadSettings fills fields from JSON, DefaultUC_Load pushes
    /// them into the query builder, and GetSettings reads everything back into a Default object.
    /// </summary>
    public class DefaultUC : UserControlProvider
    {
        /// <summary>
        /// Set once in the constructor and passed to both child controls; neither child gets it
        /// until LoadControl or the Load event runs.
        /// </summary>
        private ISmartApp SmartApp { get; }

        // Campos Sage 50
        private List<SmartFramework.Core.Models.MappingField> MappingFields { get; set; }
        /// <summary>
        /// These three properties only carry values from LoadSettings to DefaultUC_Load; after
        /// Load, GetSettings ignores them and reads the builder instead.
        /// </summary>
        private List<SmartFramework.Core.Models.MappingFieldFilter> MappingFieldsFilter { get; set; }
        private string QuerySQL { get; set; }

        private System.ComponentModel.IContainer components;
        private DataGridViewTextBoxColumn TPAIP;
        private DataGridViewTextBoxColumn TPAPort;
        private DataGridViewTextBoxColumn iPDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn portDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn StoreCode;
        private CheckBox Active;
        private GroupBox GbBase;
        private Panel PTop;
        private UserControlDocConfig userControlDocConfig1;
        private SmartFramework.Sage50c.Views.QueryBuilderUserControl QueryBuilderUserControl1;
        private GroupBox GbQueryBuilder;
        private Panel PBase;
        private TextBox TbProfileName;
        private Label label5;

        public DefaultUC(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
            InitializeComponent();
        }

        /// <summary>
        /// A null string means no saved profile, so the query builder starts from the App defaults.
        /// Document fields then keep what LoadControl selected.
        /// </summary>
        public override void LoadSettings(string settings)
        {
            if (settings != null)
            {
                // Malformed JSON throws here, before any control has been changed, so the page
                // keeps the values LoadControl selected.
                var profile = JsonConvert.DeserializeObject<Default>(settings);
                Active.Checked = profile.Active;
                TbProfileName.Text = profile.ProfileName;
                // A null DocumentType does not reload the document list, so CbTransDoc keeps the
                // list LoadControl built for the first type.
                userControlDocConfig1.DocumentType = profile.DocumentType;
                userControlDocConfig1.TransDoc = profile.TransDoc;
                userControlDocConfig1.TransSerial = profile.TransSerial;
                // A null ID clears the combo's selection instead of keeping the engine default.
                userControlDocConfig1.SalesmanID = profile.SalesmanID;
                userControlDocConfig1.PaymentID = profile.PaymentID;
                // The JSON property keeps the spelling ColorCellReadyOnly; renaming it would make
                // older saved settings lose their colour.
                userControlDocConfig1.ColorCellReadOnly = profile.ColorCellReadyOnly;

                // Campos Sage 50
                this.MappingFields = profile.MappingFields;
                // Held in fields rather than pushed to QueryBuilderUserControl1, because that
                // control gets SmartApp and its values only in DefaultUC_Load.
                this.MappingFieldsFilter = profile.MappingFieldsFilter;
                this.QuerySQL = profile.QuerySQL;
            }
            else
            {
                // Valores Default Sage50
                this.MappingFields = App.MappingFields;
                // These are the same App defaults DefaultUC_Load falls back to, so a new profile
                // and a stored profile without mappings start with the same list.
                this.MappingFieldsFilter = App.MappingFieldsFilterSample;
                this.QuerySQL = App.QuerySQLDefault;
            }
        }

        /// <summary>
        /// Only the profile name is checked; an empty name blocks saving and returns focus to the
        /// box.
        /// </summary>
        public override bool ValidateSettings()
        {
            if (string.IsNullOrEmpty(TbProfileName.Text))
            {
                // The warning box is modal, so focus moves only after the user closes it.
                MessageBox.Show("O campo Nome do Perfil é obrigatório", Extender.MsgTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                TbProfileName.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mapping fields and SQL come from QueryBuilderUserControl1, not the stored fields, so
        /// edits made in the builder are saved.
        /// </summary>
        public override object GetSettings()
        {
            // Builds a new object on each call from the live control values, so any combo value
            // that does not parse comes back as null.
            return new Default
            {
                Active = Active.Checked,
                ProfileName = TbProfileName.Text,
                DocumentType = userControlDocConfig1.DocumentType,
                TransDoc = userControlDocConfig1.TransDoc,
                TransSerial = userControlDocConfig1.TransSerial,
                SalesmanID = userControlDocConfig1.SalesmanID,
                PaymentID = userControlDocConfig1.PaymentID,
                ColorCellReadyOnly = userControlDocConfig1.ColorCellReadOnly,

                // Campos Sage 50
                MappingFields = QueryBuilderUserControl1.MappingFields,
                MappingFieldsFilter = QueryBuilderUserControl1.MappingFieldsFilter,
                QuerySQL = QueryBuilderUserControl1.QuerySQL
            };
        }

        /// <summary>
        /// SmartApp must be set before LoadControl, which reads engine settings through it.
        /// </summary>
        public override void LoadControl()
        {
            // Setting SmartApp here is needed; DefaultUC_Load assigns it only to the query
            // builder.
            userControlDocConfig1.SmartApp = SmartApp;
            userControlDocConfig1.LoadControl();
        }

        /// <summary>
        /// Unchecking disables every section except the checkbox itself, so the profile can always
        /// be switched back on.
        /// </summary>
        private void Active_CheckedChanged(object sender, EventArgs e)
        {
            bool activated = Active.Checked;
            // Disabling a group also disables its children, but their values are kept and
            // GetSettings still saves them.
            GbBase.Enabled = activated;
            GbQueryBuilder.Enabled = activated;
            TbProfileName.Enabled = activated;

            Active.Enabled = true;
        }

        /// <summary>
        /// WinForms raises Load only once, before the control is first shown, so a LoadSettings
        /// call after that never reaches the query builder.
        /// </summary>
        private void DefaultUC_Load(object sender, EventArgs e)
        {
            // Load Default Settings
            QueryBuilderUserControl1.SmartApp = this.SmartApp;
            // A saved profile without MappingFields still gets the App list. Filter and SQL pass
            // through as stored, with separate defaults given alongside.
            QueryBuilderUserControl1.MappingFields = this.MappingFields ?? App.MappingFields;
            QueryBuilderUserControl1.MappingFieldsFilter = this.MappingFieldsFilter;
            QueryBuilderUserControl1.MappingFieldsFilterDefault = App.MappingFieldsFilterSample;
            QueryBuilderUserControl1.QuerySQLDefault = App.QuerySQLDefault;
            QueryBuilderUserControl1.QuerySQL = this.QuerySQL;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// PBase adds GbQueryBuilder, GbBase and PTop in that order, and the control added last
        /// docks first. PTop therefore takes the top 40 pixels, GbBase the next 129, and the query
        /// builder fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DefaultUC));
            this.Active = new System.Windows.Forms.CheckBox();
            this.GbBase = new System.Windows.Forms.GroupBox();
            this.userControlDocConfig1 = new UserControlDocConfig();
            this.PTop = new System.Windows.Forms.Panel();
            this.TbProfileName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.QueryBuilderUserControl1 = new SmartFramework.Sage50c.Views.QueryBuilderUserControl();
            this.GbQueryBuilder = new System.Windows.Forms.GroupBox();
            this.PBase = new System.Windows.Forms.Panel();
            this.GbBase.SuspendLayout();
            this.PTop.SuspendLayout();
            this.GbQueryBuilder.SuspendLayout();
            this.PBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // Active
            // 
            this.Active.AutoSize = true;
            this.Active.Checked = true;
            this.Active.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Active.Location = new System.Drawing.Point(14, 12);
            this.Active.Name = "Active";
            this.Active.Size = new System.Drawing.Size(56, 17);
            this.Active.TabIndex = 0;
            this.Active.Text = "Activo";
            this.Active.UseVisualStyleBackColor = true;
            this.Active.CheckedChanged += new System.EventHandler(this.Active_CheckedChanged);
            // 
            // GbBase
            // 
            this.GbBase.Controls.Add(this.userControlDocConfig1);
            this.GbBase.Dock = System.Windows.Forms.DockStyle.Top;
            this.GbBase.Location = new System.Drawing.Point(0, 40);
            this.GbBase.Name = "GbBase";
            this.GbBase.Size = new System.Drawing.Size(923, 129);
            this.GbBase.TabIndex = 133;
            this.GbBase.TabStop = false;
            this.GbBase.Text = "Base";
            // 
            // userControlDocConfig1
            // 
            this.userControlDocConfig1.ColorCellReadOnly = System.Drawing.Color.White;
            this.userControlDocConfig1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlDocConfig1.DocumentType = null;
            this.userControlDocConfig1.Location = new System.Drawing.Point(3, 16);
            this.userControlDocConfig1.Margin = new System.Windows.Forms.Padding(4);
            this.userControlDocConfig1.Name = "userControlDocConfig1";
            this.userControlDocConfig1.PaymentID = null;
            this.userControlDocConfig1.SalesmanID = null;
            this.userControlDocConfig1.Size = new System.Drawing.Size(917, 110);
            this.userControlDocConfig1.SmartApp = null;
            this.userControlDocConfig1.TabIndex = 0;
            this.userControlDocConfig1.TransDoc = null;
            this.userControlDocConfig1.TransSerial = null;
            // 
            // PTop
            // 
            this.PTop.Controls.Add(this.TbProfileName);
            this.PTop.Controls.Add(this.label5);
            this.PTop.Controls.Add(this.Active);
            this.PTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PTop.Location = new System.Drawing.Point(0, 0);
            this.PTop.Name = "PTop";
            this.PTop.Size = new System.Drawing.Size(923, 40);
            this.PTop.TabIndex = 134;
            // 
            // TbProfileName
            // 
            this.TbProfileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TbProfileName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TbProfileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TbProfileName.Location = new System.Drawing.Point(158, 10);
            this.TbProfileName.Name = "TbProfileName";
            this.TbProfileName.Size = new System.Drawing.Size(742, 20);
            this.TbProfileName.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(74, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(79, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Nome do Perfil:";
            // 
            // QueryBuilderUserControl1
            // 
            this.QueryBuilderUserControl1.ApplyQueryTop1 = false;
            this.QueryBuilderUserControl1.DialogResult = System.Windows.Forms.DialogResult.None;
            this.QueryBuilderUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.QueryBuilderUserControl1.DummyData = null;
            this.QueryBuilderUserControl1.Location = new System.Drawing.Point(3, 16);
            this.QueryBuilderUserControl1.MappingFields = null;
            this.QueryBuilderUserControl1.MappingFieldsFilter = null;
            this.QueryBuilderUserControl1.MappingFieldsFilterDefault = null;
            this.QueryBuilderUserControl1.Margin = new System.Windows.Forms.Padding(4);
            this.QueryBuilderUserControl1.Name = "QueryBuilderUserControl1";
            this.QueryBuilderUserControl1.QuerySQL = "";
            this.QueryBuilderUserControl1.QuerySQLDefault = null;
            this.QueryBuilderUserControl1.ShowBottomPanel = false;
            this.QueryBuilderUserControl1.Size = new System.Drawing.Size(917, 483);
            this.QueryBuilderUserControl1.SmartApp = null;
            this.QueryBuilderUserControl1.TabIndex = 0;
            this.QueryBuilderUserControl1.UsePromptVars = false;
            // 
            // GbQueryBuilder
            // 
            this.GbQueryBuilder.Controls.Add(this.QueryBuilderUserControl1);
            this.GbQueryBuilder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GbQueryBuilder.Location = new System.Drawing.Point(0, 169);
            this.GbQueryBuilder.Name = "GbQueryBuilder";
            this.GbQueryBuilder.Size = new System.Drawing.Size(923, 502);
            this.GbQueryBuilder.TabIndex = 1;
            this.GbQueryBuilder.TabStop = false;
            this.GbQueryBuilder.Text = "Query Builder";
            // 
            // PBase
            // 
            this.PBase.Controls.Add(this.GbQueryBuilder);
            this.PBase.Controls.Add(this.GbBase);
            this.PBase.Controls.Add(this.PTop);
            this.PBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PBase.Location = new System.Drawing.Point(0, 0);
            this.PBase.Name = "PBase";
            this.PBase.Size = new System.Drawing.Size(923, 671);
            this.PBase.TabIndex = 133;
            // 
            // DefaultUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PBase);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "DefaultUC";
            this.Size = new System.Drawing.Size(923, 671);
            this.Tag = "";
            this.Load += new System.EventHandler(this.DefaultUC_Load);
            this.GbBase.ResumeLayout(false);
            this.PTop.ResumeLayout(false);
            this.PTop.PerformLayout();
            this.GbQueryBuilder.ResumeLayout(false);
            this.PBase.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
