namespace SmartBuy.Sage50c.Forms.UserControls
{
    partial class UserControlSettings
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
            PresentationControls.CheckBoxProperties presentationControls1 = new PresentationControls.CheckBoxProperties();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlSettings));
            this.gbGeneral = new System.Windows.Forms.GroupBox();
            this.comboBoxTransDocument1 = new SmartFramework.Sage50c.Views.Component.Sage.CheckBoxComboBoxCustomer();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxTransSerial1 = new SmartFramework.Sage50c.Views.Component.Sage.ComboBoxTransSerial();
            this.label3 = new System.Windows.Forms.Label();
            this.cbShowSharingCostWindow = new System.Windows.Forms.CheckBox();
            this.gbSharingCostsTypes = new System.Windows.Forms.GroupBox();
            this.userControlSharingCostsTypes1 = new SmartBuy.Sage50c.Forms.UserControls.UserControlSharingCostsTypes();
            this.gbGeneral.SuspendLayout();
            this.gbSharingCostsTypes.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbGeneral
            // 
            this.gbGeneral.Controls.Add(this.comboBoxTransDocument1);
            this.gbGeneral.Controls.Add(this.label1);
            this.gbGeneral.Controls.Add(this.comboBoxTransSerial1);
            this.gbGeneral.Controls.Add(this.label3);
            this.gbGeneral.Controls.Add(this.cbShowSharingCostWindow);
            this.gbGeneral.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbGeneral.Location = new System.Drawing.Point(0, 0);
            this.gbGeneral.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbGeneral.Name = "gbGeneral";
            this.gbGeneral.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbGeneral.Size = new System.Drawing.Size(944, 93);
            this.gbGeneral.TabIndex = 110;
            this.gbGeneral.TabStop = false;
            this.gbGeneral.Text = "Geral";
            // 
            // comboBoxTransDocument1
            // 
            presentationControls1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.comboBoxTransDocument1.CheckBoxProperties = presentationControls1;
            this.comboBoxTransDocument1.DisplayMemberSingleItem = "";
            this.comboBoxTransDocument1.FormattingEnabled = true;
            this.comboBoxTransDocument1.Location = new System.Drawing.Point(113, 56);
            this.comboBoxTransDocument1.Name = "comboBoxTransDocument1";
            this.comboBoxTransDocument1.SelectedItems = ((System.Collections.Generic.List<double>)(resources.GetObject("comboBoxTransDocument1.SelectedItems")));
            this.comboBoxTransDocument1.Size = new System.Drawing.Size(345, 24);
            this.comboBoxTransDocument1.TabIndex = 78;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(476, 59);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 17);
            this.label1.TabIndex = 77;
            this.label1.Text = "Série";
            // 
            // comboBoxTransSerial1
            // 
            this.comboBoxTransSerial1.AddEmptyLine = false;
            this.comboBoxTransSerial1.AddEmptyLineText = "";
            this.comboBoxTransSerial1.AddEmptyLineValue = ((object)(-1));
            this.comboBoxTransSerial1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.comboBoxTransSerial1.FormattingEnabled = true;
            this.comboBoxTransSerial1.LoadOnInitialize = true;
            this.comboBoxTransSerial1.Location = new System.Drawing.Point(553, 56);
            this.comboBoxTransSerial1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxTransSerial1.Name = "comboBoxTransSerial1";
            this.comboBoxTransSerial1.Size = new System.Drawing.Size(365, 24);
            this.comboBoxTransSerial1.TabIndex = 76;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(7, 59);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 17);
            this.label3.TabIndex = 75;
            this.label3.Text = "Documento";
            // 
            // cbShowSharingCostWindow
            // 
            this.cbShowSharingCostWindow.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbShowSharingCostWindow.Checked = true;
            this.cbShowSharingCostWindow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbShowSharingCostWindow.Location = new System.Drawing.Point(7, 21);
            this.cbShowSharingCostWindow.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbShowSharingCostWindow.Name = "cbShowSharingCostWindow";
            this.cbShowSharingCostWindow.Size = new System.Drawing.Size(451, 30);
            this.cbShowSharingCostWindow.TabIndex = 0;
            this.cbShowSharingCostWindow.Text = "Mostar Janela Partição de Custos na Criação do Documento";
            this.cbShowSharingCostWindow.UseVisualStyleBackColor = true;
            // 
            // gbSharingCostsTypes
            // 
            this.gbSharingCostsTypes.Controls.Add(this.userControlSharingCostsTypes1);
            this.gbSharingCostsTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSharingCostsTypes.Location = new System.Drawing.Point(0, 93);
            this.gbSharingCostsTypes.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbSharingCostsTypes.Name = "gbSharingCostsTypes";
            this.gbSharingCostsTypes.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbSharingCostsTypes.Size = new System.Drawing.Size(944, 312);
            this.gbSharingCostsTypes.TabIndex = 111;
            this.gbSharingCostsTypes.TabStop = false;
            this.gbSharingCostsTypes.Text = "Tipos de Repartição de Custos";
            // 
            // userControlSharingCostsTypes1
            // 
            this.userControlSharingCostsTypes1.ColumnActive = "Ativo";
            this.userControlSharingCostsTypes1.ColumnDesig = "Designação";
            this.userControlSharingCostsTypes1.ColumnId = "Id";
            this.userControlSharingCostsTypes1.ColumnItemID = "Artigo";
            this.userControlSharingCostsTypes1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlSharingCostsTypes1.Location = new System.Drawing.Point(3, 17);
            this.userControlSharingCostsTypes1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.userControlSharingCostsTypes1.Name = "userControlSharingCostsTypes1";
            this.userControlSharingCostsTypes1.Size = new System.Drawing.Size(938, 293);
            this.userControlSharingCostsTypes1.SmartApp = null;
            this.userControlSharingCostsTypes1.TabIndex = 0;
            // 
            // UserControlSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbSharingCostsTypes);
            this.Controls.Add(this.gbGeneral);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "UserControlSettings";
            this.Size = new System.Drawing.Size(944, 405);
            this.Load += new System.EventHandler(this.UserControlSettings_Load);
            this.gbGeneral.ResumeLayout(false);
            this.gbSharingCostsTypes.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbGeneral;
        private System.Windows.Forms.CheckBox cbShowSharingCostWindow;
        private System.Windows.Forms.GroupBox gbSharingCostsTypes;
        private UserControlSharingCostsTypes userControlSharingCostsTypes1;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxTransSerial comboBoxTransSerial1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private SmartFramework.Sage50c.Views.Component.Sage.CheckBoxComboBoxCustomer comboBoxTransDocument1;
    }
}
