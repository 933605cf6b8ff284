/*
 * Runs a two-step import of purchase documents. Step 1's panel reports when it is ready, which
 * enables Next, and GoToStep2 copies its mapping fields, its data table and the profile's document
 * settings into the step-2 panel. Finish runs CreateDocuments on a worker thread, which groups the
 * rows by the step-2 panel's group column and posts one purchase document per group through
 * ItemTransactionController while progress messages update the step label. _processing blocks a
 * second run while one is in progress, and the collected results are shown before the form closes
 * with OK.
 */
using Newtonsoft.Json.Linq;
using S50cBO22;
using S50cSys22;
using SmartBuy.Localization;
using SmartBuy.Providers;
using SmartFramework.Sage50c.Controllers.Sage;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.Wizard.Import
{
    /// <summary>
    /// Two-step import of purchase documents: step 1 picks a profile and the rows of its query,
    /// step 2 the document settings; Finish posts one purchase document per group of rows.
    /// </summary>
    public class ImportWizardForm : Form
    {
        private ImportWizardFormPanel1 importWizardFormPanel1;
        private ImportWizardFormPanel2 importWizardFormPanel2;
        private Label lbStep;
        private Button bNext;
        private Button bFinish;
        /// <summary>
        /// True while Finish's import runs; it is read and set only on the UI thread.
        /// </summary>
        private bool _processing;

        public ISmartApp SmartApp { get; }
        public App App { get; }

        public ImportWizardForm(ISmartApp smartApp, App app)
        {
            // Both are set before InitializeComponent, which passes them to the panels.
            this.SmartApp = smartApp;
            this.App = app;
            InitializeComponent();
            importWizardFormPanel1.Completed += (sender, e) => bNext.Enabled = e.IsReady;
            ShowStep(1);
        }

        private void ShowStep(int step)
        {
            importWizardFormPanel1.Visible = step == 1;
            importWizardFormPanel2.Visible = step == 2;
            bNext.Visible = step == 1;
            bFinish.Visible = step == 2;
            lbStep.Text = $"{Global.InfoStep} {step}/2";
        }

        /// <summary>
        /// Hands the ticked rows and the profile's document settings to step 2.
        /// </summary>
        public void GoToStep2()
        {
            // The step-1 settings must be a Default profile, or the cast throws.
            var profile = (Default)importWizardFormPanel1.ProviderSettings;
            importWizardFormPanel2.SmartApp = SmartApp;
            importWizardFormPanel2.MappingFields = importWizardFormPanel1.MappingFields;
            importWizardFormPanel2.DataTable = importWizardFormPanel1.DataTable;
            importWizardFormPanel2.LoadDataGrid();
            importWizardFormPanel2.DocumentType = profile.DocumentType;
            importWizardFormPanel2.TransDoc = profile.TransDoc;
            importWizardFormPanel2.TransSerial = profile.TransSerial;
            importWizardFormPanel2.SalesmanID = profile.SalesmanID;
            importWizardFormPanel2.PaymentID = (short?)profile.PaymentID;
            ShowStep(2);
        }

        /// <summary>
        /// Posts one purchase document per value of the group column and returns what was created,
        /// or why not.
        /// </summary>
        internal string CreateDocuments(IProgress<ProgressReport> progress)
        {
            var panel = importWizardFormPanel2;
            // Convert.ToString turns DBNull into an empty string, so rows with no group value form
            // one group with an empty key.
            var groups = panel.DataTable.Rows.Cast<DataRow>().GroupBy(row => Convert.ToString(row[panel.ColumnToGroupBy])).ToList();
            var result = new List<string>();
            var controller = new ItemTransactionController(SmartApp);

            for (int i = 0; i < groups.Count; i++)
            {
                // Integer division: with 3 groups the reports are 0, 33 and 66 percent, then 100
                // after the loop; with no rows only the final report is sent and an empty string
                // is returned.
                progress?.Report(new ProgressReport { Percent = i * 100 / groups.Count, Stage = groups[i].Key, Message = $"{Global.InfoDocumentProcessing} {i + 1}/{groups.Count}" });

                // The party comes from the group's first row; a missing or empty value gives
                // PartyID 0, and a null DocumentType becomes type 0.
                var transaction = new ItemTransaction
                {
                    TransDocType = (DocumentTypeEnum)(panel.DocumentType ?? 0),
                    TransDocument = panel.TransDoc,
                    TransSerial = panel.TransSerial,
                    PartyID = Convert.ToDouble(Value(groups[i].First(), "PartyID")),
                    Salesman = (long?)panel.SalesmanID,
                    PaymentID = panel.PaymentID
                };
                // Each row becomes one detail line; missing or empty numbers default to 0, and
                // missing text becomes an empty string.
                groups[i].ToList().ForEach(row => transaction.Details.Add(new ItemTransactionDetailClass
                {
                    ItemID = Convert.ToString(Value(row, "ItemID")),
                    Description = Convert.ToString(Value(row, "Description")),
                    Quantity = Convert.ToDouble(Value(row, "Quantity") ?? 0),
                    UnitPrice = Convert.ToDouble(Value(row, "UnitPrice") ?? 0),
                    DiscountValue = Convert.ToDouble(Value(row, "DiscountValue") ?? 0),
                    WarehouseID = Convert.ToInt32(Value(row, "WarehouseID") ?? 0)
                }));

                var response = controller.Post(JObject.FromObject(transaction, SmartApp.Engine.Serializer));
                // A failed post is recorded as the group key with the response data, and the loop
                // goes on to the next group.
                result.Add(response.Status == HttpStatusCode.OK
                    ? $"{response.Data.TransDocument} {response.Data.TransSerial}/{response.Data.TransDocNumber}"
                    : $"{groups[i].Key}: {response.Data}");
            }

            progress?.Report(new ProgressReport { Percent = 100, Message = Global.InfoDocumentProcessingFinished });
            return string.Join(Environment.NewLine, result);
        }

        /// <summary>
        /// The row's value of a destination field, also under its alternative names.
        /// </summary>
        private static object Value(DataRow row, string destination)
        {
            // The destination name is tried first, then any alternative names listed for it.
            var names = new[] { destination }.Concat(App.MappingFieldAlternativeNames.FirstOrDefault(fod => fod.Destination == destination)?.AlternativeNames ?? new List<string>());
            var column = names.FirstOrDefault(name => row.Table.Columns.Contains(name));
            // The first name that exists as a column is read; for example, with no "Quantity"
            // column but one of its listed alternatives present, that alternative column's value
            // is used. No matching column, or a DBNull value, gives null.
            return column == null || row[column] == DBNull.Value ? null : row[column];
        }

        private async void bFinish_Click(object sender, EventArgs e)
        {
            // A second click while an import runs only shows a message.
            if (_processing)
            {
                MessageBox.Show(Global.InfoDocumentProcessingRunning, Extender.MsgTitle);
                return;
            }

            _processing = true;
            string result;
            try
            {
                // Progress is created on the UI thread, so its reports from the worker update
                // lbStep on that thread.
                var progress = new Progress<ProgressReport>(report => lbStep.Text = report.Message);
                result = await Task.Run(() => CreateDocuments(progress));
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, ex.Message);
                // An exception stops the remaining groups; it is logged and its message is shown
                // as the result.
                result = ex.Message;
            }
            finally
            {
                _processing = false;
            }

            MessageBox.Show(Global.InfoProcessResult + Environment.NewLine + result, Extender.MsgTitle);
            // Setting DialogResult closes the form when it was shown with ShowDialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Next stays disabled until panel 1's Completed event reports that it is ready; the
        /// right-to-left bottom panel puts Finish at the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.importWizardFormPanel1 = new ImportWizardFormPanel1 { SmartApp = SmartApp, App = App };
            this.importWizardFormPanel2 = new ImportWizardFormPanel2 { SmartApp = SmartApp };
            this.lbStep = new Label();
            this.bNext = new Button();
            this.bFinish = new Button();
            var pBottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            this.SuspendLayout();
            this.importWizardFormPanel1.Dock = DockStyle.Fill;
            this.importWizardFormPanel1.Name = "importWizardFormPanel1";
            this.importWizardFormPanel2.Dock = DockStyle.Fill;
            this.importWizardFormPanel2.Name = "importWizardFormPanel2";
            this.lbStep.AutoSize = true;
            this.lbStep.Name = "lbStep";
            this.bNext.Enabled = false;
            this.bNext.Name = "bNext";
            this.bNext.Text = Global.ButtonNext;
            this.bNext.Click += (sender, e) => GoToStep2();
            this.bFinish.Name = "bFinish";
            this.bFinish.Text = Global.ButtonFinish;
            this.bFinish.Click += new EventHandler(this.bFinish_Click);
            pBottom.Controls.AddRange(new Control[] { this.bFinish, this.bNext, this.lbStep });
            this.Controls.Add(this.importWizardFormPanel1);
            this.Controls.Add(this.importWizardFormPanel2);
            this.Controls.Add(pBottom);
            this.Name = "ImportWizardForm";
            this.Text = Global.LabelDocAssistant;
            this.ClientSize = new System.Drawing.Size(760, 560);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
