namespace SmartBuy.Sage50c.Forms.UserControls
{
    partial class UserControlSharingCosts
    {
        private System.ComponentModel.IContainer components = null;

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
            this.pTop = new System.Windows.Forms.Panel();
            this.dtSharingCostItem = new System.Windows.Forms.DataGridView();
            this.pFilterBottom = new System.Windows.Forms.Panel();
            this.bInsert = new System.Windows.Forms.Button();
            this.pFilterDates = new System.Windows.Forms.Panel();
            this.dtpDateEnd = new System.Windows.Forms.DateTimePicker();
            this.dtpDateStart = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pFilterTop = new System.Windows.Forms.Panel();
            this.cbSharingCostTypeID = new System.Windows.Forms.ComboBox();
            this.lbSupplier = new System.Windows.Forms.Label();
            this.lbSharingCostTypeID = new System.Windows.Forms.Label();
            this.cbSupplier = new System.Windows.Forms.ComboBox();
            this.lbSharingCostPercentage = new System.Windows.Forms.Label();
            this.cbValueOrPercentage = new System.Windows.Forms.ComboBox();
            this.txSharingCostValueOrPercentage = new System.Windows.Forms.TextBox();
            this.lbTypeOfValue = new System.Windows.Forms.Label();
            this.pBottom = new System.Windows.Forms.Panel();
            this.lbTotalSharingCost = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.pTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtSharingCostItem)).BeginInit();
            this.pFilterBottom.SuspendLayout();
            this.pFilterDates.SuspendLayout();
            this.pFilterTop.SuspendLayout();
            this.pBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pTop
            // 
            this.pTop.Controls.Add(this.dtSharingCostItem);
            this.pTop.Controls.Add(this.pFilterBottom);
            this.pTop.Controls.Add(this.pFilterDates);
            this.pTop.Controls.Add(this.pFilterTop);
            this.pTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pTop.Location = new System.Drawing.Point(0, 0);
            this.pTop.Name = "pTop";
            this.pTop.Size = new System.Drawing.Size(1111, 712);
            this.pTop.TabIndex = 0;
            // 
            // dtSharingCostItem
            // 
            this.dtSharingCostItem.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dtSharingCostItem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dtSharingCostItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dtSharingCostItem.Location = new System.Drawing.Point(0, 161);
            this.dtSharingCostItem.Name = "dtSharingCostItem";
            this.dtSharingCostItem.RowHeadersWidth = 51;
            this.dtSharingCostItem.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dtSharingCostItem.Size = new System.Drawing.Size(1111, 551);
            this.dtSharingCostItem.TabIndex = 1;
            this.dtSharingCostItem.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dtSharingCostItem_CellBeginEdit);
            this.dtSharingCostItem.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtSharingCostItem_CellContentClick);
            this.dtSharingCostItem.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dtSharingCostItem_CellFormatting);
            this.dtSharingCostItem.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.dtSharingCostItem_CellParsing);
            this.dtSharingCostItem.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dtSharingCostItem_DataError);
            this.dtSharingCostItem.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dtSharingCostItem_RowsRemoved);
            // 
            // pFilterBottom
            // 
            this.pFilterBottom.Controls.Add(this.bInsert);
            this.pFilterBottom.Dock = System.Windows.Forms.DockStyle.Top;
            this.pFilterBottom.Location = new System.Drawing.Point(0, 110);
            this.pFilterBottom.Name = "pFilterBottom";
            this.pFilterBottom.Size = new System.Drawing.Size(1111, 51);
            this.pFilterBottom.TabIndex = 77;
            // 
            // bInsert
            // 
            this.bInsert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bInsert.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(85)))), ((int)(((byte)(172)))));
            this.bInsert.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bInsert.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.bInsert.ForeColor = System.Drawing.Color.White;
            this.bInsert.Location = new System.Drawing.Point(1035, 6);
            this.bInsert.Name = "bInsert";
            this.bInsert.Size = new System.Drawing.Size(63, 30);
            this.bInsert.TabIndex = 4;
            this.bInsert.Text = "Inserir";
            this.bInsert.UseVisualStyleBackColor = false;
            this.bInsert.Click += new System.EventHandler(this.bInsert_Click);
            // 
            // pFilterDates
            // 
            this.pFilterDates.Controls.Add(this.dtpDateEnd);
            this.pFilterDates.Controls.Add(this.dtpDateStart);
            this.pFilterDates.Controls.Add(this.label3);
            this.pFilterDates.Controls.Add(this.label2);
            this.pFilterDates.Dock = System.Windows.Forms.DockStyle.Top;
            this.pFilterDates.Location = new System.Drawing.Point(0, 66);
            this.pFilterDates.Name = "pFilterDates";
            this.pFilterDates.Size = new System.Drawing.Size(1111, 44);
            this.pFilterDates.TabIndex = 76;
            // 
            // dtpDateEnd
            // 
            this.dtpDateEnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpDateEnd.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.dtpDateEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDateEnd.Location = new System.Drawing.Point(372, 6);
            this.dtpDateEnd.Name = "dtpDateEnd";
            this.dtpDateEnd.Size = new System.Drawing.Size(726, 23);
            this.dtpDateEnd.TabIndex = 72;
            // 
            // dtpDateStart
            // 
            this.dtpDateStart.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.dtpDateStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDateStart.Location = new System.Drawing.Point(94, 6);
            this.dtpDateStart.Name = "dtpDateStart";
            this.dtpDateStart.Size = new System.Drawing.Size(182, 23);
            this.dtpDateStart.TabIndex = 71;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(297, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 74;
            this.label3.Text = "Dt. Fim:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 73;
            this.label2.Text = "Dt. Início:";
            // 
            // pFilterTop
            // 
            this.pFilterTop.Controls.Add(this.cbSharingCostTypeID);
            this.pFilterTop.Controls.Add(this.lbSupplier);
            this.pFilterTop.Controls.Add(this.lbSharingCostTypeID);
            this.pFilterTop.Controls.Add(this.cbSupplier);
            this.pFilterTop.Controls.Add(this.lbSharingCostPercentage);
            this.pFilterTop.Controls.Add(this.cbValueOrPercentage);
            this.pFilterTop.Controls.Add(this.txSharingCostValueOrPercentage);
            this.pFilterTop.Controls.Add(this.lbTypeOfValue);
            this.pFilterTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pFilterTop.Location = new System.Drawing.Point(0, 0);
            this.pFilterTop.Name = "pFilterTop";
            this.pFilterTop.Size = new System.Drawing.Size(1111, 66);
            this.pFilterTop.TabIndex = 75;
            // 
            // cbSharingCostTypeID
            // 
            this.cbSharingCostTypeID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSharingCostTypeID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSharingCostTypeID.FormattingEnabled = true;
            this.cbSharingCostTypeID.Location = new System.Drawing.Point(372, 12);
            this.cbSharingCostTypeID.Name = "cbSharingCostTypeID";
            this.cbSharingCostTypeID.Size = new System.Drawing.Size(726, 21);
            this.cbSharingCostTypeID.TabIndex = 1;
            // 
            // lbSupplier
            // 
            this.lbSupplier.AutoSize = true;
            this.lbSupplier.Location = new System.Drawing.Point(13, 15);
            this.lbSupplier.Name = "lbSupplier";
            this.lbSupplier.Size = new System.Drawing.Size(64, 13);
            this.lbSupplier.TabIndex = 0;
            this.lbSupplier.Text = "Fornecedor:";
            // 
            // lbSharingCostTypeID
            // 
            this.lbSharingCostTypeID.AutoSize = true;
            this.lbSharingCostTypeID.Location = new System.Drawing.Point(297, 15);
            this.lbSharingCostTypeID.Name = "lbSharingCostTypeID";
            this.lbSharingCostTypeID.Size = new System.Drawing.Size(28, 13);
            this.lbSharingCostTypeID.TabIndex = 1;
            this.lbSharingCostTypeID.Text = "Tipo";
            // 
            // cbSupplier
            // 
            this.cbSupplier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSupplier.FormattingEnabled = true;
            this.cbSupplier.Location = new System.Drawing.Point(94, 12);
            this.cbSupplier.Name = "cbSupplier";
            this.cbSupplier.Size = new System.Drawing.Size(182, 21);
            this.cbSupplier.TabIndex = 0;
            // 
            // lbSharingCostPercentage
            // 
            this.lbSharingCostPercentage.AutoSize = true;
            this.lbSharingCostPercentage.Location = new System.Drawing.Point(297, 42);
            this.lbSharingCostPercentage.Name = "lbSharingCostPercentage";
            this.lbSharingCostPercentage.Size = new System.Drawing.Size(31, 13);
            this.lbSharingCostPercentage.TabIndex = 5;
            this.lbSharingCostPercentage.Text = "Valor";
            // 
            // cbValueOrPercentage
            // 
            this.cbValueOrPercentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbValueOrPercentage.FormattingEnabled = true;
            this.cbValueOrPercentage.Location = new System.Drawing.Point(94, 39);
            this.cbValueOrPercentage.Name = "cbValueOrPercentage";
            this.cbValueOrPercentage.Size = new System.Drawing.Size(182, 21);
            this.cbValueOrPercentage.TabIndex = 2;
            // 
            // txSharingCostValueOrPercentage
            // 
            this.txSharingCostValueOrPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txSharingCostValueOrPercentage.Location = new System.Drawing.Point(372, 39);
            this.txSharingCostValueOrPercentage.Name = "txSharingCostValueOrPercentage";
            this.txSharingCostValueOrPercentage.Size = new System.Drawing.Size(726, 20);
            this.txSharingCostValueOrPercentage.TabIndex = 3;
            this.txSharingCostValueOrPercentage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txSharingCostValueOrPercentage_KeyDown);
            // 
            // lbTypeOfValue
            // 
            this.lbTypeOfValue.AutoSize = true;
            this.lbTypeOfValue.Location = new System.Drawing.Point(13, 42);
            this.lbTypeOfValue.Name = "lbTypeOfValue";
            this.lbTypeOfValue.Size = new System.Drawing.Size(73, 13);
            this.lbTypeOfValue.TabIndex = 70;
            this.lbTypeOfValue.Text = "Tipo de Valor:";
            // 
            // pBottom
            // 
            this.pBottom.Controls.Add(this.lbTotalSharingCost);
            this.pBottom.Controls.Add(this.btnSave);
            this.pBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pBottom.Location = new System.Drawing.Point(0, 712);
            this.pBottom.Name = "pBottom";
            this.pBottom.Size = new System.Drawing.Size(1111, 66);
            this.pBottom.TabIndex = 2;
            this.pBottom.Visible = false;
            // 
            // lbTotalSharingCost
            // 
            this.lbTotalSharingCost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTotalSharingCost.Location = new System.Drawing.Point(94, 3);
            this.lbTotalSharingCost.Name = "lbTotalSharingCost";
            this.lbTotalSharingCost.Size = new System.Drawing.Size(1004, 18);
            this.lbTotalSharingCost.TabIndex = 72;
            this.lbTotalSharingCost.Text = "0.00";
            this.lbTotalSharingCost.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(85)))), ((int)(((byte)(172)))));
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnSave.ForeColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(1035, 24);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(63, 30);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Gravar";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // UserControlSharingCosts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pTop);
            this.Controls.Add(this.pBottom);
            this.Name = "UserControlSharingCosts";
            this.Size = new System.Drawing.Size(1111, 778);
            this.pTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dtSharingCostItem)).EndInit();
            this.pFilterBottom.ResumeLayout(false);
            this.pFilterDates.ResumeLayout(false);
            this.pFilterDates.PerformLayout();
            this.pFilterTop.ResumeLayout(false);
            this.pFilterTop.PerformLayout();
            this.pBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.ComboBox cbSharingCostTypeID;
        private System.Windows.Forms.ComboBox cbSupplier;
        private System.Windows.Forms.Label lbSharingCostTypeID;
        private System.Windows.Forms.Label lbSupplier;
        private System.Windows.Forms.DataGridView dtSharingCostItem;
        private System.Windows.Forms.Button bInsert;
        private System.Windows.Forms.TextBox txSharingCostValueOrPercentage;
        private System.Windows.Forms.Label lbSharingCostPercentage;
        private System.Windows.Forms.Panel pBottom;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label lbTotalSharingCost;
        private System.Windows.Forms.ComboBox cbValueOrPercentage;
        private System.Windows.Forms.Label lbTypeOfValue;
        private System.Windows.Forms.DateTimePicker dtpDateEnd;
        private System.Windows.Forms.DateTimePicker dtpDateStart;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pFilterDates;
        private System.Windows.Forms.Panel pFilterTop;
        private System.Windows.Forms.Panel pFilterBottom;
    }
}
