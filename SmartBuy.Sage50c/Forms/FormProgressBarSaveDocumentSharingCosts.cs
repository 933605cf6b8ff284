/*
 * Shows a modal progress dialog around a save control resolved from the Unity container. The
 * caller sets the control's Transaction, list of shares and TransSerial through the forwarding
 * properties before showing the form. The control starts on Shown and its ProcessFinished closes
 * the form, after which Success tells whether the save succeeded.
 */
using S50cBO22;
using SmartBuy.Localization;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.EF;
using System.Collections.Generic;
using System.Windows.Forms;
using Unity;

namespace SmartBuy.Sage50c.Forms
{
    /// <summary>
    /// Saves a purchase document's shares and its cost document in a progress dialog; it starts when
    /// shown and closes when the work finishes.
    /// </summary>
    public class FormProgressBarSaveDocumentSharingCosts : Form
    {
        private readonly UserControlProgressBarSaveDocumentSharingCosts userControlProgressBar;

        public ItemTransaction Transaction { get => userControlProgressBar.Transaction; set => userControlProgressBar.Transaction = value; }
        public List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions { get => userControlProgressBar.MyListUXSDBuySharingCostBuyTransactions; set => userControlProgressBar.MyListUXSDBuySharingCostBuyTransactions = value; }
        public string TransSerial { get => userControlProgressBar.TransSerial; set => userControlProgressBar.TransSerial = value; }
        public bool Success => userControlProgressBar.Success;

        public FormProgressBarSaveDocumentSharingCosts()
        {
            // Resolved from the container, so the control's dependencies come from the
            // registrations in UnityController.
            userControlProgressBar = UnityController.Container.Resolve<UserControlProgressBarSaveDocumentSharingCosts>();
            userControlProgressBar.Dock = DockStyle.Fill;
            userControlProgressBar.ProcessFinished += (sender, e) => Close();
            Controls.Add(userControlProgressBar);
            Text = Global.InfoDocumentProcessing;
            // The dialog takes the control's size; with no control box it closes only through
            // ProcessFinished.
            ClientSize = userControlProgressBar.Size;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            // Start is deferred to Shown so that the properties are already set and the dialog is
            // visible before the work begins.
            Shown += (sender, e) => userControlProgressBar.Start();
        }
    }
}
