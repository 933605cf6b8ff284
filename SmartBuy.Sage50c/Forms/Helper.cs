using SmartBuy.Helpers;
using SmartBuy.Localization;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Core;
using SmartFramework.Sage50c.Interfaces;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms
{
    /// <summary>
    /// Menu actions of the purchase screen that need no open document.
    /// </summary>
    public class Helper
    {
        public ISmartApp SmartApp { get; }

        public Helper() : this(AppHelpers.SmartApp) { }

        public Helper(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        /// <summary>
        /// Asks for a supplier, then gives every item without a rule for it one rule per cost type.
        /// </summary>
        public void ProcessGenerateSharingCostsForMissingItems()
        {
            using (var form = new Form { Text = Global.TableCostAnalysis, ClientSize = new System.Drawing.Size(520, 150), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
            {
                var selectSupplier = new UserControlSelectSupplier { Dock = DockStyle.Fill };
                form.Controls.Add(selectSupplier);
                form.Controls.Add(new Label { Text = Global.InfoInit, Dock = DockStyle.Top, Height = 40 });
                selectSupplier.OnSupplierSelected += (sender, e) =>
                {
                    form.Close();
                    var message = new ExtensibilityHelper(SmartApp).GenerateSharingCostsForMissingItems(selectSupplier.SupplierID).Item2;
                    MessageBox.Show(Global.InfoProcessResult + (string.IsNullOrEmpty(message) ? Global.InfoDocumentProcessingFinished : message), Extender.MsgTitle);
                };
                form.ShowDialog();
            }
        }
    }
}
