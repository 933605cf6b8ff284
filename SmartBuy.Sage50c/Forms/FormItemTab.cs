using SmartBuy.Localization;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms
{
    /// <summary>
    /// Hosts the item's sharing-cost rules: as the item screen's child panel, or as the dialog of a
    /// purchase line (new document), where the tick box says whether the line takes the costs.
    /// </summary>
    public class FormItemTab : Form
    {
        private UserControlSharingCosts userControlSharingCosts1;
        private CheckBox cbAddSharingCostPrice;

        public ISmartApp SmartApp { get; }

        public FormItemTab(ISmartApp smartApp, bool isNewDocument)
        {
            this.SmartApp = smartApp;
            InitializeComponent();
            Grid = (DataGridView)userControlSharingCosts1.Controls.Find("dtSharingCostItem", true)[0];
            // Mono's grid rebinds, and so loses its configuration, when its window is created:
            // create it now, before the properties below load and configure the data. A table
            // bound while the grid still adds rows keeps an empty row after a delete under Mono.
            _ = Grid.Handle;
            Grid.AllowUserToAddRows = false;
            userControlSharingCosts1.IsNewDocument = isNewDocument;
            cbAddSharingCostPrice.Visible = isNewDocument;
            userControlSharingCosts1.Ev_BTN_Save += (sender, e) =>
            {
                DialogResult = DialogResult.OK;
                Close();
            };
        }

        #region Properties

        public double SupplierID { get => userControlSharingCosts1.SupplierID; set => userControlSharingCosts1.SupplierID = value; }
        public DateTime CurrentDate { get => userControlSharingCosts1.CurrentDate; set => userControlSharingCosts1.CurrentDate = value; }
        public double UnitPrice { get => userControlSharingCosts1.UnitPrice; set => userControlSharingCosts1.UnitPrice = value; }
        public double Quantity { get => userControlSharingCosts1.Quantity; set => userControlSharingCosts1.Quantity = value; }
        public string ItemID { get => userControlSharingCosts1.ItemID; set => userControlSharingCosts1.ItemID = value; }
        /// <summary>
        /// Document view hides the input panel, which also holds the grid: the grid stays shown.
        /// </summary>
        public bool IsDocumentView
        {
            get => userControlSharingCosts1.IsDocumentView;
            set
            {
                userControlSharingCosts1.IsDocumentView = value;
                if (!value) return;
                Grid.Parent.Visible = true;
                foreach (Control control in Grid.Parent.Controls)
                    control.Visible = control == Grid;
            }
        }
        public string Document { get => userControlSharingCosts1.Document; set => userControlSharingCosts1.Document = value; }
        public bool AddSharingCostPrice { get => cbAddSharingCostPrice.Checked; set => cbAddSharingCostPrice.Checked = value; }

        #endregion

        private DataGridView Grid { get; }

        public List<UX_SD_Buy_SharingCost_Item> GetData() => userControlSharingCosts1.ConvertData();

        public void SaveForm() => userControlSharingCosts1.SaveData();

        private void InitializeComponent()
        {
            this.userControlSharingCosts1 = new UserControlSharingCosts();
            this.cbAddSharingCostPrice = new CheckBox();
            this.SuspendLayout();
            this.userControlSharingCosts1.SmartApp = this.SmartApp;
            this.userControlSharingCosts1.Dock = DockStyle.Fill;
            this.userControlSharingCosts1.Name = "userControlSharingCosts1";
            this.cbAddSharingCostPrice.Dock = DockStyle.Bottom;
            this.cbAddSharingCostPrice.Name = "cbAddSharingCostPrice";
            this.cbAddSharingCostPrice.Text = Global.LabelSharingCost;
            this.Controls.Add(this.userControlSharingCosts1);
            this.Controls.Add(this.cbAddSharingCostPrice);
            this.Name = "FormItemTab";
            this.Text = Global.LabelSharingCost;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
