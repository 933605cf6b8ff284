using SmartBuy.Sage50c.Forms.Settings;

namespace SmartBuy.Sage50c.Forms.Wizard.Import
{
    partial class ImportWizardFormPanel2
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
            this.PBody = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.PTop = new System.Windows.Forms.Panel();
            this.GbBase = new System.Windows.Forms.GroupBox();
            this.userControlDocConfig1 = new UserControlDocConfig();
            this.label1 = new System.Windows.Forms.Label();
            this.CbColumnToGroupBy = new System.Windows.Forms.ComboBox();
            this.PBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.PTop.SuspendLayout();
            this.GbBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // PBody
            // 
            this.PBody.Controls.Add(this.dataGridView1);
            this.PBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PBody.Location = new System.Drawing.Point(0, 84);
            this.PBody.Name = "PBody";
            this.PBody.Size = new System.Drawing.Size(729, 393);
            this.PBody.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.Size = new System.Drawing.Size(729, 393);
            this.dataGridView1.TabIndex = 0;
            // 
            // PTop
            // 
            this.PTop.Controls.Add(this.GbBase);
            this.PTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PTop.Location = new System.Drawing.Point(0, 0);
            this.PTop.Name = "PTop";
            this.PTop.Size = new System.Drawing.Size(729, 84);
            this.PTop.TabIndex = 0;
            // 
            // GbBase
            // 
            this.GbBase.Controls.Add(this.userControlDocConfig1);
            this.GbBase.Controls.Add(this.label1);
            this.GbBase.Controls.Add(this.CbColumnToGroupBy);
            this.GbBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GbBase.Location = new System.Drawing.Point(0, 0);
            this.GbBase.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.GbBase.Name = "GbBase";
            this.GbBase.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.GbBase.Size = new System.Drawing.Size(729, 84);
            this.GbBase.TabIndex = 0;
            this.GbBase.TabStop = false;
            this.GbBase.Text = "Base";
            // 
            // userControlDocConfig1
            // 
            this.userControlDocConfig1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlDocConfig1.DocumentType = null;
            this.userControlDocConfig1.Location = new System.Drawing.Point(2, 15);
            this.userControlDocConfig1.Name = "userControlDocConfig1";
            this.userControlDocConfig1.PaymentID = null;
            this.userControlDocConfig1.SalesmanID = null;
            this.userControlDocConfig1.Size = new System.Drawing.Size(725, 67);
            this.userControlDocConfig1.SmartApp = null;
            this.userControlDocConfig1.TabIndex = 0;
            this.userControlDocConfig1.TransDoc = null;
            this.userControlDocConfig1.TransSerial = null;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label1.Location = new System.Drawing.Point(654, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 13);
            this.label1.TabIndex = 137;
            this.label1.Text = "Coluna a usar para agrupar por doc.:";
            this.label1.Visible = false;
            // 
            // CbColumnToGroupBy
            // 
            this.CbColumnToGroupBy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbColumnToGroupBy.FormattingEnabled = true;
            this.CbColumnToGroupBy.Location = new System.Drawing.Point(654, 50);
            this.CbColumnToGroupBy.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.CbColumnToGroupBy.Name = "CbColumnToGroupBy";
            this.CbColumnToGroupBy.Size = new System.Drawing.Size(92, 21);
            this.CbColumnToGroupBy.TabIndex = 136;
            this.CbColumnToGroupBy.Visible = false;
            // 
            // ImportWizardFormPanel2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PBody);
            this.Controls.Add(this.PTop);
            this.Name = "ImportWizardFormPanel2";
            this.Size = new System.Drawing.Size(729, 477);
            this.PBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.PTop.ResumeLayout(false);
            this.GbBase.ResumeLayout(false);
            this.GbBase.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel PBody;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Panel PTop;
        private System.Windows.Forms.GroupBox GbBase;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox CbColumnToGroupBy;
        private UserControlDocConfig userControlDocConfig1;
    }
}
