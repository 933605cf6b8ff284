/*
 * Wraps five combo boxes and a colour preview so that the settings page can read and write them as
 * typed values. Each property reads or writes the matching combo's SelectedValue, and the numeric
 * ones parse the value's text into a number. LoadControl fills the document-type list, reloads the
 * document list for that type and selects the engine defaults. For this it needs SmartApp assigned
 * first. Changing the document type, either by the user or through the DocumentType setter,
 * rebuilds CbTransDoc. For that reason TransDoc has to be written after DocumentType.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Drawing;

namespace SmartBuy.Sage50c.Forms.Settings
{
    /// <summary>
    /// Panel for the default document type, document, series, salesperson, payment method and
    /// read-only cell colour.
    /// </summary>
    public class UserControlDocConfig : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Label label4;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxPayment CbPayment;
        private Label label2;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxSalesman CbSalesman;
        private Label label12;
        private Label label13;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxTransSerial CbTransSerial;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxTransDocument CbTransDoc;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxDocumentType CbDocumentType;
        private Label label1;
        private Label labelColor;
        private Button BtnColorPicker;
        private Panel PnlColorPreview;

        /// <summary>
        /// Only LoadControl reads this; the combos themselves never receive it here.
        /// </summary>
        public ISmartApp SmartApp { get; set; }

        /// <summary>
        /// Null when nothing is selected or the value does not parse as a long.
        /// </summary>
        public long? DocumentType
        {
            // The value goes through its text, so a boxed 2L gives "2" and then 2, while a
            // non-numeric value gives null instead of throwing.
            get
            {
                long? value = null;
                if (CbDocumentType.SelectedValue != null && long.TryParse(CbDocumentType.SelectedValue.ToString(), out long valor))
                {
                    value = valor;
                }
                return value;
            }
            set
            {
                // Setting a type also reloads CbTransDoc, as the user's own selection would. Set
                // DocumentType before TransDoc, or the document list will not match the type.
                CbDocumentType.SelectedValue = value.HasValue ? value.Value : (object)null;
                if (value.HasValue)
                {
                    // Setting SelectedValue in code does not raise SelectionChangeCommitted, which
                    // WinForms fires only on user action, so the reload is called by hand.
                    CbDocumentType_SelectionChangeCommitted(null, null);
                }
            }
        }
        public string TransDoc
        {
            get
            {
                return CbTransDoc.SelectedValue != null ? CbTransDoc.SelectedValue.ToString() : null;
            }
            set
            {
                // The string is matched against the values in the current list, which holds only
                // documents of the selected type.
                CbTransDoc.SelectedValue = value;
            }
        }
        public string TransSerial
        {
            get
            {
                return CbTransSerial.SelectedValue != null ? CbTransSerial.SelectedValue.ToString() : null;
            }
            set
            {
                CbTransSerial.SelectedValue = value;
            }
        }
        public long? SalesmanID
        {
            get
            {
                long? value = null;
                // The same text-parsing rule as DocumentType applies.
                if (CbSalesman.SelectedValue != null && long.TryParse(CbSalesman.SelectedValue.ToString(), out long id))
                {
                    value = id;
                }
                return value;
            }
            set
            {
                // value.Value is boxed as a long, as in the DocumentType setter.
                CbSalesman.SelectedValue = value.HasValue ? value.Value : (object)null;
            }
        }
        public int? PaymentID
        {
            get
            {
                int? value = null;
                // An ID beyond the int range fails to parse: for example, "3000000000" gives null.
                if (CbPayment.SelectedValue != null && int.TryParse(CbPayment.SelectedValue.ToString(), out int id))
                {
                    value = id;
                }
                return value;
            }
            set
            {
                CbPayment.SelectedValue = value.HasValue ? value.Value : (object)null;
            }
        }
        /// <summary>
        /// The preview panel's back colour is the stored value; there is no separate field.
        /// </summary>
        public Color ColorCellReadOnly
        {
            get => PnlColorPreview.BackColor;
            set => PnlColorPreview.BackColor = value;
        }

        public UserControlDocConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the combos and selects engine defaults. SmartApp must be set first, otherwise the
        /// engine calls throw.
        /// </summary>
        public void LoadControl()
        {
            // Only document types 0 and 2 are offered.
            CbDocumentType.DocumentTypes = new List<long> { 0L, 2L };
            CbDocumentType.Load();

            // Dispara preenchimento do CbTransDoc com base no tipo
            CbDocumentType_SelectionChangeCommitted(null, null);

            // Seleciona o Doc. default (embora já tenha sido carregado no passo anterior)
            CbTransDoc.SelectedValue = SmartApp.Engine.SystemSettings.QuickSearchDefaults.DefaultTransDocumentID;
            // If the engine default is not in the filtered list, the first document is chosen;
            // an empty list is left with no choice.
            if (CbTransDoc.SelectedValue == null && CbTransDoc.Items.Count > 0)
            {
                CbTransDoc.SelectedIndex = 0;
            }

            // Seleciona por padrão a serie da Workstation
            CbTransSerial.SelectedValue = SmartApp.Engine.SystemSettings.WorkstationInfo.DefaultTransSerial;
        }

        /// <summary>
        /// Reloads CbTransDoc with only documents of the selected type. It is also called directly
        /// with null arguments, which it ignores.
        /// </summary>
        private void CbDocumentType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // When nothing is selected, CbTransDoc keeps its previous list and selection.
            if (CbDocumentType.SelectedValue == null)
            {
                return;
            }

            // The cast assumes the combo's value is a boxed long; another numeric type throws
            // InvalidCastException.
            CbTransDoc.DocumentTypes = new List<long> { (long)CbDocumentType.SelectedValue };
            // Load repopulates the list, so any earlier TransDoc selection is discarded at this
            // point.
            CbTransDoc.Load();
            // Kept as a drop-down list after each reload so only listed documents can be picked.
            CbTransDoc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        }

        private void BtnColorPicker_Click(object sender, EventArgs e)
        {
            // The using block disposes of the dialog whether or not the user picks a colour.
            using (var dialog = new ColorDialog())
            {
                dialog.AllowFullOpen = true;
                // FullOpen shows the custom colour area at once instead of only the basic palette.
                dialog.FullOpen = true;
                // Starts the dialog on the current colour; Cancel leaves it unchanged.
                dialog.Color = this.ColorCellReadOnly;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.ColorCellReadOnly = dialog.Color;
                    this.PnlColorPreview.BackColor = dialog.Color;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tab order runs document type, document, salesperson, series, then payment. The preview
        /// starts White, the same colour DefaultUC's designer assigns to ColorCellReadOnly.
        /// </summary>
        private void InitializeComponent()
        {
            this.label4 = new System.Windows.Forms.Label();
            this.CbPayment = new SmartFramework.Sage50c.Views.Component.Sage.ComboBoxPayment();
            this.label2 = new System.Windows.Forms.Label();
            this.CbSalesman = new SmartFramework.Sage50c.Views.Component.Sage.ComboBoxSalesman();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.CbTransSerial = new SmartFramework.Sage50c.Views.Component.Sage.ComboBoxTransSerial();
            this.CbTransDoc = new SmartFramework.Sage50c.Views.Component.Sage.ComboBoxTransDocument();
            this.CbDocumentType = new SmartFramework.Sage50c.Views.Component.Sage.ComboBoxDocumentType();
            this.label1 = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.BtnColorPicker = new System.Windows.Forms.Button();
            this.PnlColorPreview = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(248, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Pag.:";
            // 
            // CbPayment
            // 
            this.CbPayment.AddEmptyLine = false;
            this.CbPayment.AddEmptyLineText = "";
            this.CbPayment.AddEmptyLineValue = -1;
            this.CbPayment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbPayment.FormattingEnabled = true;
            this.CbPayment.LoadOnInitialize = true;
            this.CbPayment.Location = new System.Drawing.Point(302, 40);
            this.CbPayment.Margin = new System.Windows.Forms.Padding(2);
            this.CbPayment.Name = "CbPayment";
            this.CbPayment.Size = new System.Drawing.Size(123, 21);
            this.CbPayment.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(444, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Vendedor:";
            // 
            // CbSalesman
            // 
            this.CbSalesman.AddEmptyLine = false;
            this.CbSalesman.AddEmptyLineText = "";
            this.CbSalesman.AddEmptyLineValue = -1;
            this.CbSalesman.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbSalesman.FormattingEnabled = true;
            this.CbSalesman.LoadOnInitialize = true;
            this.CbSalesman.Location = new System.Drawing.Point(505, 10);
            this.CbSalesman.Margin = new System.Windows.Forms.Padding(2);
            this.CbSalesman.Name = "CbSalesman";
            this.CbSalesman.Size = new System.Drawing.Size(275, 21);
            this.CbSalesman.TabIndex = 2;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(6, 45);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(34, 13);
            this.label12.TabIndex = 6;
            this.label12.Text = "Serie:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(248, 13);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(33, 13);
            this.label13.TabIndex = 2;
            this.label13.Text = "Doc.:";
            // 
            // CbTransSerial
            // 
            this.CbTransSerial.AddEmptyLine = false;
            this.CbTransSerial.AddEmptyLineText = "";
            this.CbTransSerial.AddEmptyLineValue = -1;
            this.CbTransSerial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbTransSerial.FormattingEnabled = true;
            this.CbTransSerial.LoadOnInitialize = true;
            this.CbTransSerial.Location = new System.Drawing.Point(109, 40);
            this.CbTransSerial.Name = "CbTransSerial";
            this.CbTransSerial.Size = new System.Drawing.Size(116, 21);
            this.CbTransSerial.TabIndex = 3;
            // 
            // CbTransDoc
            // 
            this.CbTransDoc.AddEmptyLine = false;
            this.CbTransDoc.AddEmptyLineText = "";
            this.CbTransDoc.AddEmptyLineValue = -1;
            this.CbTransDoc.DocumentTypes = null;
            this.CbTransDoc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbTransDoc.FormattingEnabled = true;
            this.CbTransDoc.LoadOnInitialize = true;
            this.CbTransDoc.Location = new System.Drawing.Point(302, 10);
            this.CbTransDoc.Name = "CbTransDoc";
            this.CbTransDoc.PhysicalQtyRuleDifferentThan = -1;
            this.CbTransDoc.Size = new System.Drawing.Size(123, 21);
            this.CbTransDoc.TabIndex = 1;
            this.CbTransDoc.TransactionNatureID = -1;
            // 
            // CbDocumentType
            // 
            this.CbDocumentType.AddEmptyLine = false;
            this.CbDocumentType.AddEmptyLineText = "";
            this.CbDocumentType.AddEmptyLineValue = -1;
            this.CbDocumentType.DocumentTypes = null;
            this.CbDocumentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbDocumentType.FormattingEnabled = true;
            this.CbDocumentType.LoadOnInitialize = true;
            this.CbDocumentType.Location = new System.Drawing.Point(109, 10);
            this.CbDocumentType.Margin = new System.Windows.Forms.Padding(2);
            this.CbDocumentType.Name = "CbDocumentType";
            this.CbDocumentType.Size = new System.Drawing.Size(116, 21);
            this.CbDocumentType.TabIndex = 0;
            this.CbDocumentType.SelectionChangeCommitted += new System.EventHandler(this.CbDocumentType_SelectionChangeCommitted);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Tipo Doc.:";
            // 
            // labelColor
            // 
            this.labelColor.AutoSize = false;
            this.labelColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelColor.Location = new System.Drawing.Point(6, 75);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(97, 30);
            this.labelColor.TabIndex = 11;
            this.labelColor.Text = "Cor Cel. Apenas Leitura:";
            // 
            // BtnColorPicker
            // 
            this.BtnColorPicker.Location = new System.Drawing.Point(109, 70);
            this.BtnColorPicker.Name = "BtnColorPicker";
            this.BtnColorPicker.Size = new System.Drawing.Size(70, 23);
            this.BtnColorPicker.TabIndex = 12;
            this.BtnColorPicker.Text = "Escolher...";
            this.BtnColorPicker.UseVisualStyleBackColor = true;
            this.BtnColorPicker.Click += new System.EventHandler(this.BtnColorPicker_Click);
            // 
            // PnlColorPreview
            // 
            this.PnlColorPreview.BackColor = System.Drawing.Color.White;
            this.PnlColorPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PnlColorPreview.Location = new System.Drawing.Point(185, 70);
            this.PnlColorPreview.Name = "PnlColorPreview";
            this.PnlColorPreview.Size = new System.Drawing.Size(40, 23);
            this.PnlColorPreview.TabIndex = 13;
            // 
            // UserControlDocConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CbDocumentType);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.CbPayment);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CbSalesman);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.CbTransSerial);
            this.Controls.Add(this.CbTransDoc);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.BtnColorPicker);
            this.Controls.Add(this.PnlColorPreview);
            this.Name = "UserControlDocConfig";
            this.Size = new System.Drawing.Size(800, 141);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
