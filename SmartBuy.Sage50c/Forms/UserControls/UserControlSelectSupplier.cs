/*
 * Lets the user pick a supplier from a ComboBoxSupplier and exposes the choice as SupplierID,
 * where -1 means none chosen. Committing a selection stores its value. Pressing Enter reruns that
 * step and raises OnSupplierSelected only when a supplier has been stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public class UserControlSelectSupplier : UserControl
    {


        public int SupplierID { get; set; } = -1;

        public event EventHandler OnSupplierSelected;

        public UserControlSelectSupplier()
        {
            InitializeComponent();
           
        }

        private void comboBoxSupplier1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // A null or -1 selection, the value of the combo's empty line, leaves the earlier
            // SupplierID unchanged rather than resetting it.
            if (comboBoxSupplier1.SelectedValue != null && Convert.ToInt32(comboBoxSupplier1.SelectedValue) != -1)
            {
                this.SupplierID = Convert.ToInt32(comboBoxSupplier1.SelectedValue?.ToString());
            }
        }

        private void comboBoxSupplier1_KeyDown(object sender, KeyEventArgs e)
        {
            // Raises this control's own KeyDown with the combo's key arguments before Enter is
            // handled.
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Return)
            {
                this.comboBoxSupplier1_SelectionChangeCommitted(sender, e);
                // The event's sender is the combo box, not this control, and its arguments are the
                // KeyEventArgs.
                if (SupplierID != -1)
                    this.OnSupplierSelected?.Invoke(sender, e);
            }
        }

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
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxSupplier1 = new global::SmartFramework.Sage50c.Views.Component.Sage.ComboBoxSupplier();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Fornecedor";
            // 
            // comboBoxSupplier1
            // 
            this.comboBoxSupplier1.AddEmptyLine = false;
            this.comboBoxSupplier1.AddEmptyLineText = "";
            this.comboBoxSupplier1.AddEmptyLineValue = -1;
            this.comboBoxSupplier1.FormattingEnabled = true;
            this.comboBoxSupplier1.LoadOnInitialize = true;
            this.comboBoxSupplier1.Location = new System.Drawing.Point(73, 7);
            this.comboBoxSupplier1.Name = "comboBoxSupplier1";
            this.comboBoxSupplier1.Size = new System.Drawing.Size(431, 21);
            this.comboBoxSupplier1.TabIndex = 1;
            this.comboBoxSupplier1.SelectionChangeCommitted += new System.EventHandler(this.comboBoxSupplier1_SelectionChangeCommitted);
            this.comboBoxSupplier1.KeyDown += comboBoxSupplier1_KeyDown;
            // 
            // UserControlSelectSupplier
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxSupplier1);
            this.Name = "UserControlSelectSupplier";
            this.Size = new System.Drawing.Size(507, 38);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private SmartFramework.Sage50c.Views.Component.Sage.ComboBoxSupplier comboBoxSupplier1;
    }
}
