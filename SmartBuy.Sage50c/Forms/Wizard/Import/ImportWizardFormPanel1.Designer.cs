namespace SmartBuy.Sage50c.Forms.Wizard.Import
{
    partial class ImportWizardFormPanel1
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
            this.PTop = new System.Windows.Forms.Panel();
            this.BAdd = new System.Windows.Forms.Button();
            this.BDelete = new System.Windows.Forms.Button();
            this.cbProfile = new SmartBuy.Sage50c.Components.ComboBoxPerfil();
            this.label2 = new System.Windows.Forms.Label();
            this.PBody = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.PTop.SuspendLayout();
            this.PBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // PTop
            // 
            this.PTop.Controls.Add(this.BAdd);
            this.PTop.Controls.Add(this.BDelete);
            this.PTop.Controls.Add(this.cbProfile);
            this.PTop.Controls.Add(this.label2);
            this.PTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PTop.Location = new System.Drawing.Point(0, 0);
            this.PTop.Name = "PTop";
            this.PTop.Size = new System.Drawing.Size(590, 76);
            this.PTop.TabIndex = 0;
            // 
            // BAdd
            // 
            this.BAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BAdd.BackColor = System.Drawing.SystemColors.ControlLight;
            this.BAdd.Enabled = false;
            this.BAdd.FlatAppearance.BorderSize = 0;
            this.BAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BAdd.Location = new System.Drawing.Point(524, 48);
            this.BAdd.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.BAdd.Name = "BAdd";
            this.BAdd.Size = new System.Drawing.Size(27, 20);
            this.BAdd.TabIndex = 4;
            this.BAdd.Text = "+";
            this.BAdd.UseVisualStyleBackColor = false;
            this.BAdd.Click += new System.EventHandler(this.BAdd_Click);
            // 
            // BDelete
            // 
            this.BDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BDelete.BackColor = System.Drawing.SystemColors.ControlLight;
            this.BDelete.Enabled = false;
            this.BDelete.FlatAppearance.BorderSize = 0;
            this.BDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BDelete.Location = new System.Drawing.Point(559, 48);
            this.BDelete.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.BDelete.Name = "BDelete";
            this.BDelete.Size = new System.Drawing.Size(27, 20);
            this.BDelete.TabIndex = 3;
            this.BDelete.Text = "-";
            this.BDelete.UseVisualStyleBackColor = false;
            this.BDelete.Click += new System.EventHandler(this.BDelete_Click);
            // 
            // cbProfile
            // 
            this.cbProfile.AddEmptyLine = false;
            this.cbProfile.AddEmptyLineText = "";
            this.cbProfile.AddEmptyLineValue = -1;
            this.cbProfile.BackColor = System.Drawing.Color.White;
            this.cbProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProfile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cbProfile.FormattingEnabled = true;
            this.cbProfile.LoadOnInitialize = true;
            this.cbProfile.LoadOnlyActive = true;
            this.cbProfile.Location = new System.Drawing.Point(62, 23);
            this.cbProfile.Name = "cbProfile";
            this.cbProfile.ShowNewProfile = false;
            this.cbProfile.Size = new System.Drawing.Size(160, 21);
            this.cbProfile.Sorted = true;
            this.cbProfile.TabIndex = 1;
            this.cbProfile.SelectionChangeCommitted += new System.EventHandler(this.cbProfile_SelectionChangeCommitted);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label2.Location = new System.Drawing.Point(26, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Perfil:";
            // 
            // PBody
            // 
            this.PBody.Controls.Add(this.dataGridView1);
            this.PBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PBody.Location = new System.Drawing.Point(0, 76);
            this.PBody.Name = "PBody";
            this.PBody.Size = new System.Drawing.Size(590, 364);
            this.PBody.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(590, 364);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.DataGridView1_CellParsing);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.DataGridView1_DataError);
            this.dataGridView1.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.DataGridView1_UserDeletedRow);
            this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView1_KeyDown);
            this.dataGridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView1_ColumnHeaderMouseClick);
            // 
            // ImportWizardFormPanel1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PBody);
            this.Controls.Add(this.PTop);
            this.Name = "ImportWizardFormPanel1";
            this.Size = new System.Drawing.Size(590, 440);
            this.Load += new System.EventHandler(this.ImportWizardFormPanel1_Load);
            this.PTop.ResumeLayout(false);
            this.PTop.PerformLayout();
            this.PBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel PTop;
        private System.Windows.Forms.Panel PBody;
        private System.Windows.Forms.DataGridView dataGridView1;
        private SmartBuy.Sage50c.Components.ComboBoxPerfil cbProfile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button BAdd;
        private System.Windows.Forms.Button BDelete;
    }
}
