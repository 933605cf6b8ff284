/*
 * Shows one purchase document's cost sharing in three tabs (grid, charts and observations), and
 * the Document setter passes the same document string to all three controls. Double-clicking a
 * grid line opens the item's sharing rules for that document and item in a modal FormItemTab. Save
 * gathers the data of the grid and the observations, and the charts tab adds nothing to it. It
 * runs the progress control in a modal dialog that starts the work when shown and closes when the
 * control reports it has finished, then shows the outcome and returns it.
 */
using SmartBuy.Localization;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms
{
    /// <summary>
    /// How the costs of one purchase document were shared: the grid per line and type, the pie
    /// chart per type and the observations, in tabs; Save stores what was edited.
    /// </summary>
    public class FormBuyTransactionSharingCost : Form
    {
        private TabControl tabControl1;
        private UserControlBuyTransactionGrid userControlBuyTransactionGrid1;
        private UserControlBuyTransactionCharts userControlBuyTransactionCharts1;
        private UserControlBuyTransactionObservations userControlBuyTransactionObservations1;
        private Button btnSave;
        private string _document;

        public ISmartApp SmartApp { get; }

        /// <summary>
        /// The document as "DOC-SERIAL-NUMBER".
        /// </summary>
        public string Document
        {
            get => _document;
            set
            {
                _document = value;
                userControlBuyTransactionGrid1.Document = value;
                userControlBuyTransactionCharts1.Document = value;
                userControlBuyTransactionObservations1.Document = value;
            }
        }

        public FormBuyTransactionSharingCost(ISmartApp smartApp)
        {
            // SmartApp must be set before InitializeComponent, because InitializeComponent passes
            // it into the constructors of the three user controls.
            this.SmartApp = smartApp;
            InitializeComponent();
            userControlBuyTransactionGrid1.Ev_DataGrid_DoubleClick += userControlBuyTransactionGrid1_DoubleClick;
        }

        private void userControlBuyTransactionGrid1_DoubleClick(object sender, EventArgs e)
        {
            // Dashes become slashes for the item dialog, so "A-1-7" is handed over as "A/1/7"; the
            // item is the grid's current ItemID.
            using (var formItemTab = new FormItemTab(SmartApp, false) { IsDocumentView = true, Document = Document.Replace('-', '/'), ItemID = userControlBuyTransactionGrid1.ItemID })
            {
                formItemTab.ShowDialog(this);
            }
        }

        /// <summary>
        /// Saves the grid's shares and memos and the observations through the progress control;
        /// true when everything was stored.
        /// </summary>
        public bool Save()
        {
            var saveControl = new UserControlProgressBarSaveGridSharingCosts
            {
                SmartApp = SmartApp,
                Dock = DockStyle.Fill,
                DataGrid = userControlBuyTransactionGrid1.GetDataToSave(),
                DataGridLine = userControlBuyTransactionGrid1.GetDataToSaveLine(),
                DataObservations = userControlBuyTransactionObservations1.GetDataToSave()
            };

            // The dialog takes the size of the save control and has no control box, so it closes
            // only through ProcessFinished.
            using (var progress = new Form { Text = Global.LabelSharingCost, ClientSize = saveControl.Size, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ControlBox = false })
            {
                progress.Controls.Add(saveControl);
                // Starting on Shown lets the dialog appear before the saving begins.
                progress.Shown += (sender, e) => saveControl.Start();
                saveControl.ProcessFinished += (sender, e) => progress.Close();
                progress.ShowDialog(this);
            }

            // Runs only after the dialog has closed, so Success holds the finished result.
            MessageBox.Show(saveControl.Success ? Global.InfoSaveWithSucess : Global.ErrorGeneric, Extender.MsgTitle);
            return saveControl.Success;
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.userControlBuyTransactionGrid1 = new UserControlBuyTransactionGrid(SmartApp);
            this.userControlBuyTransactionCharts1 = new UserControlBuyTransactionCharts(SmartApp);
            this.userControlBuyTransactionObservations1 = new UserControlBuyTransactionObservations(SmartApp);
            this.btnSave = new Button();
            var tabGrid = new TabPage(Global.TableCostAnalysis);
            var tabCharts = new TabPage(Global.TableCostSharingPercentage);
            var tabObservations = new TabPage(Global.TableMemo);
            this.SuspendLayout();
            this.userControlBuyTransactionGrid1.Dock = DockStyle.Fill;
            this.userControlBuyTransactionCharts1.Dock = DockStyle.Fill;
            this.userControlBuyTransactionObservations1.Dock = DockStyle.Fill;
            tabGrid.Controls.Add(this.userControlBuyTransactionGrid1);
            tabCharts.Controls.Add(this.userControlBuyTransactionCharts1);
            tabObservations.Controls.Add(this.userControlBuyTransactionObservations1);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.TabPages.AddRange(new[] { tabGrid, tabCharts, tabObservations });
            this.btnSave.Dock = DockStyle.Bottom;
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "OK";
            this.btnSave.Click += (sender, e) => Save();
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnSave);
            this.Name = "FormBuyTransactionSharingCost";
            this.Text = Global.LabelSharingCost;
            this.ClientSize = new System.Drawing.Size(1100, 650);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
