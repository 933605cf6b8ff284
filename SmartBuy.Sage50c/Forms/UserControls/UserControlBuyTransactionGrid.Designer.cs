namespace SmartBuy.Sage50c.Forms.UserControls
{
    partial class UserControlBuyTransactionGrid
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlBuyTransactionGrid));
            this.panelGrid = new System.Windows.Forms.Panel();
            this.dtGridBuyTransactionView = new SmartFramework.Sage50c.Views.Component.DataGridView(this.components);
            this.dtGridBuyTransactionViewTotals = new SmartFramework.Sage50c.Views.Component.DataGridView(this.components);
            this.panelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtGridBuyTransactionView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtGridBuyTransactionViewTotals)).BeginInit();
            this.SuspendLayout();
            // 
            // panelGrid
            // 
            this.panelGrid.Controls.Add(this.dtGridBuyTransactionView);
            this.panelGrid.Controls.Add(this.dtGridBuyTransactionViewTotals);
            this.panelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelGrid.Location = new System.Drawing.Point(0, 0);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new System.Drawing.Size(527, 299);
            this.panelGrid.TabIndex = 0;
            // 
            // dtGridBuyTransactionView
            // 
            this.dtGridBuyTransactionView.AllowUserToAddRows = false;
            this.dtGridBuyTransactionView.AllowUserToDeleteRows = false;
            this.dtGridBuyTransactionView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dtGridBuyTransactionView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dtGridBuyTransactionView.ColumnsToBold = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionView.ColumnsToBold")));
            this.dtGridBuyTransactionView.ColumnsToHide = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionView.ColumnsToHide")));
            this.dtGridBuyTransactionView.ColumnsToValidateOnlyCurrency = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionView.ColumnsToValidateOnlyCurrency")));
            this.dtGridBuyTransactionView.ColumnsToValidateOnlyNumber = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionView.ColumnsToValidateOnlyNumber")));
            this.dtGridBuyTransactionView.ColumnsToValidateOnlyPercentage = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionView.ColumnsToValidateOnlyPercentage")));
            this.dtGridBuyTransactionView.CustomFormatInfo = ((System.Globalization.NumberFormatInfo)(resources.GetObject("dtGridBuyTransactionView.CustomFormatInfo")));
            this.dtGridBuyTransactionView.DefaultDataGridViewConfiguration = null;
            this.dtGridBuyTransactionView.DefaultDataGridViewSettings = null;
            this.dtGridBuyTransactionView.DefaultDataGridViewSettingsJSON = "";
            this.dtGridBuyTransactionView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dtGridBuyTransactionView.InputValue = "";
            this.dtGridBuyTransactionView.Location = new System.Drawing.Point(0, 0);
            this.dtGridBuyTransactionView.Name = "dtGridBuyTransactionView";
            this.dtGridBuyTransactionView.RowHeadersVisible = false;
            this.dtGridBuyTransactionView.RowHeadersWidth = 51;
            this.dtGridBuyTransactionView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dtGridBuyTransactionView.Size = new System.Drawing.Size(527, 275);
            this.dtGridBuyTransactionView.TabIndex = 0;
            this.dtGridBuyTransactionView.TopLeftButtonVisible = true;
            this.dtGridBuyTransactionView.TopLeftButtonWidth = 25;
            this.dtGridBuyTransactionView.WorkstationID = ((short)(0));
            this.dtGridBuyTransactionView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dtGridBuyTransactionView_CellBeginEdit);
            this.dtGridBuyTransactionView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtGridBuyTransactionView_CellDoubleClick);
            this.dtGridBuyTransactionView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtGridBuyTransactionView_CellEndEdit);
            this.dtGridBuyTransactionView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dtGridBuyTransactionView_CellPainting);
            this.dtGridBuyTransactionView.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtGridBuyTransactionView_CellValidated);
            this.dtGridBuyTransactionView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dtGridBuyTransactionView_ColumnWidthChanged);
            this.dtGridBuyTransactionView.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dtGridBuyTransactionView_Scroll);
            this.dtGridBuyTransactionView.Paint += new System.Windows.Forms.PaintEventHandler(this.dtGridBuyTransactionView_Paint);
            // 
            // dtGridBuyTransactionViewTotals
            // 
            this.dtGridBuyTransactionViewTotals.AllowUserToAddRows = false;
            this.dtGridBuyTransactionViewTotals.AllowUserToDeleteRows = false;
            this.dtGridBuyTransactionViewTotals.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dtGridBuyTransactionViewTotals.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dtGridBuyTransactionViewTotals.ColumnHeadersVisible = false;
            this.dtGridBuyTransactionViewTotals.ColumnsToBold = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionViewTotals.ColumnsToBold")));
            this.dtGridBuyTransactionViewTotals.ColumnsToHide = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionViewTotals.ColumnsToHide")));
            this.dtGridBuyTransactionViewTotals.ColumnsToValidateOnlyCurrency = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionViewTotals.ColumnsToValidateOnlyCurrency")));
            this.dtGridBuyTransactionViewTotals.ColumnsToValidateOnlyNumber = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionViewTotals.ColumnsToValidateOnlyNumber")));
            this.dtGridBuyTransactionViewTotals.ColumnsToValidateOnlyPercentage = ((System.Collections.Generic.List<string>)(resources.GetObject("dtGridBuyTransactionViewTotals.ColumnsToValidateOnlyPercentage")));
            this.dtGridBuyTransactionViewTotals.CustomFormatInfo = ((System.Globalization.NumberFormatInfo)(resources.GetObject("dtGridBuyTransactionViewTotals.CustomFormatInfo")));
            this.dtGridBuyTransactionViewTotals.DefaultDataGridViewConfiguration = null;
            this.dtGridBuyTransactionViewTotals.DefaultDataGridViewSettings = null;
            this.dtGridBuyTransactionViewTotals.DefaultDataGridViewSettingsJSON = "";
            this.dtGridBuyTransactionViewTotals.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dtGridBuyTransactionViewTotals.InputValue = "";
            this.dtGridBuyTransactionViewTotals.Location = new System.Drawing.Point(0, 275);
            this.dtGridBuyTransactionViewTotals.Name = "dtGridBuyTransactionViewTotals";
            this.dtGridBuyTransactionViewTotals.RowHeadersVisible = false;
            this.dtGridBuyTransactionViewTotals.RowHeadersWidth = 51;
            this.dtGridBuyTransactionViewTotals.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dtGridBuyTransactionViewTotals.Size = new System.Drawing.Size(527, 24);
            this.dtGridBuyTransactionViewTotals.TabIndex = 1;
            this.dtGridBuyTransactionViewTotals.TopLeftButtonVisible = true;
            this.dtGridBuyTransactionViewTotals.TopLeftButtonWidth = 25;
            this.dtGridBuyTransactionViewTotals.WorkstationID = ((short)(0));
            this.dtGridBuyTransactionViewTotals.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtGridBuyTransactionViewTotals_CellEndEdit);
            this.dtGridBuyTransactionViewTotals.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dtGridBuyTransactionView_CellPainting);
            this.dtGridBuyTransactionViewTotals.Paint += new System.Windows.Forms.PaintEventHandler(this.dtGridBuyTransactionViewTotals_Paint);
            // 
            // UserControlBuyTransactionGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelGrid);
            this.Name = "UserControlBuyTransactionGrid";
            this.Size = new System.Drawing.Size(527, 299);
            this.panelGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dtGridBuyTransactionView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtGridBuyTransactionViewTotals)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelGrid;
        private SmartFramework.Sage50c.Views.Component.DataGridView dtGridBuyTransactionView;
        private SmartFramework.Sage50c.Views.Component.DataGridView dtGridBuyTransactionViewTotals;
    }
}
