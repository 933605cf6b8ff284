namespace SmartBuy.Sage50c.Forms.UserControls
{
    partial class UserControlBuyTransactionObservations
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.htmlEditor1 = new HtmlEditor();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dtGridBuyTransactionViewTypes = new System.Windows.Forms.DataGridView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtGridBuyTransactionViewTypes)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // htmlEditor1
            // 
            this.htmlEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlEditor1.HtmlContent = "";
            this.htmlEditor1.Location = new System.Drawing.Point(3, 16);
            this.htmlEditor1.Name = "htmlEditor1";
            this.htmlEditor1.Size = new System.Drawing.Size(852, 343);
            this.htmlEditor1.TabIndex = 0;
            this.htmlEditor1.OnBrowserReady += new System.EventHandler(this.htmlEditor1_OnBrowserReady);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dtGridBuyTransactionViewTypes);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(858, 128);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tipos";
            // 
            // dtGridBuyTransactionViewTypes
            // 
            this.dtGridBuyTransactionViewTypes.AllowUserToAddRows = false;
            this.dtGridBuyTransactionViewTypes.AllowUserToDeleteRows = false;
            this.dtGridBuyTransactionViewTypes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dtGridBuyTransactionViewTypes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dtGridBuyTransactionViewTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dtGridBuyTransactionViewTypes.Location = new System.Drawing.Point(3, 16);
            this.dtGridBuyTransactionViewTypes.Name = "dtGridBuyTransactionViewTypes";
            this.dtGridBuyTransactionViewTypes.RowHeadersVisible = false;
            this.dtGridBuyTransactionViewTypes.RowHeadersWidth = 51;
            this.dtGridBuyTransactionViewTypes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dtGridBuyTransactionViewTypes.Size = new System.Drawing.Size(852, 109);
            this.dtGridBuyTransactionViewTypes.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.htmlEditor1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 128);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(858, 362);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Geral";
            // 
            // UserControlBuyTransactionObservations
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "UserControlBuyTransactionObservations";
            this.Size = new System.Drawing.Size(858, 490);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dtGridBuyTransactionViewTypes)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataVisualization.Charting.Chart chartPercentage;
        private HtmlEditor htmlEditor1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DataGridView dtGridBuyTransactionViewTypes;

        #endregion Component Designer generated code
    }
}
