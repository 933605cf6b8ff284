/*
 * Saves a purchase transaction's cost sharing as a progress-bar task that can be cancelled.
 * ExecuteFunction walks the transaction's detail lines. For each line not yet in
 * MyListUXSDBuySharingCostBuyTransactions, it gets costs through CalculateSharingCosts without
 * showing the cost window. It then saves the list and, if the list has rows, creates a
 * cost-sharing document through ExtensibilityHelper. The list is the shared state: it is read to
 * skip lines, handed to each calculation, saved, and deleted again on failure, after any created
 * document has been removed.
 */
using SmartBuy.Helpers;
using SmartFramework.Core.Helpers;
using SmartFramework.Core.Interfaces;
using SmartFramework.Sage50c.Controllers.Sage;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces.UserControls;
using SmartFramework.Sage50c.Views.UserControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ItemTransactionDetail = S50cBO22.ItemTransactionDetail;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public class UserControlProgressBarSaveDocumentSharingCosts : UserControlProgressBarFinal
    {
        #region Private constants

        /// <summary>
        /// Status texts for the save stage and for each revert step after a failure.
        /// </summary>
        private const string _messageCalculateItemCosts = "A calcular custos para o artigo";
        private const string _messageSaveFinalCosts = "A gravar custos finais.";
        private const string _messageSageFinalCostsDocument = "A gravar documentos finais.";
        private const string _messageSageFinalCostsDocumentRevert = "A reverter documento repartição de custos";
        private const string _messageSaveFinalCostsRevert = "A reverter gravação de custos finais.";

        #endregion Private constants

        #region Private fields

        private System.ComponentModel.IContainer components = null;

        #endregion Private fields

        #region Public Properties

        /// <summary>
        /// Purchase document being processed. Its Details give the lines, its PartyID the supplier,
        /// and its TransactionTaxIncluded flag picks which line total is used as price.
        /// </summary>
        public S50cBO22.ItemTransaction Transaction { get; set; }
        /// <summary>
        /// Sharing-cost rows for the transaction, set by the caller. Lines already present here
        /// with the same ItemID and LineItemID are skipped, and the list as a whole is saved, used
        /// for the document, or deleted on failure.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions { get; set; }
        public string TransSerial { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public UserControlProgressBarSaveDocumentSharingCosts()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Fills a FormItemTab with the line's supplier, date, quantity, item and price, and reads
        /// its costs back. The price is TotalTaxIncludedAmount when tax is included, else
        /// TotalAmount. With showSharingCostWindow false, the dialog stays hidden and
        /// AddSharingCostPrice starts true, so the GetData result is passed on directly. When the
        /// dialog is shown, the flag as the form leaves it decides. A null result from GetData
        /// passes nothing on.
        /// </summary>
        private void CalculateSharingCosts(double supplierID, ItemTransactionDetail item, bool showSharingCostWindow, bool transactionTaxIncluded, List<UX_SD_Buy_SharingCost_BuyTransaction> myListUXSDBuySharingCostBuyTransactions)
        {
            var formItemTab = new FormItemTab(this.SmartApp, true)
            {
                ShowIcon = false,
                FormBorderStyle = FormBorderStyle.Sizable,
                ControlBox = true,
                SupplierID = supplierID,
                CurrentDate = item.CreateDate,
                Quantity = item.Quantity,
                ItemID = item.ItemID,
                IsDocumentView = false,
                AddSharingCostPrice = !showSharingCostWindow,
                UnitPrice = transactionTaxIncluded ? item.TotalTaxIncludedAmount : item.TotalAmount
            };

            using (formItemTab)
            {
                if (showSharingCostWindow)
                    formItemTab.ShowDialog();

                var costs = formItemTab.GetData();
                if (!(costs is null) && formItemTab.AddSharingCostPrice)
                    new ExtensibilityHelper(this.SmartApp).CalculateSharingCosts(item, transactionTaxIncluded, costs, myListUXSDBuySharingCostBuyTransactions);
            }
        }

        public override void ExecuteFunction(CancellationToken cancellationToken)
        {
            var success = true;
            SuccessPost transactionSharingDocument = null;
            List<ItemTransactionDetail> listItemTransactionDetail = null;
            var extensibilityHelper = new ExtensibilityHelper(SmartApp);
            var itemTransactionController = new ItemTransactionController(SmartApp);
            try
            {
                // One step per detail line, plus one for saving the costs and one for the
                // document; for example, 3 lines give a maximum of 5.
                ProgressBarMaximum = Transaction.Details.Cast<ItemTransactionDetail>().ToList().Count + 2;
                InvokeAction(() => progressBarUserControl1.ProgressBarSetMaximum(ProgressBarMaximum));
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Processo iniciado."));
                listItemTransactionDetail = this.Transaction.Details.Cast<ItemTransactionDetail>().ToList();
                var currentItem = 1;
                listItemTransactionDetail.ForEach((fe) =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The counter is shown against the number of lines, so with 5 lines the last
                    // line reads "5 de 5".
                    InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage($"A processar artigo {fe.ItemID} ({currentItem} de {listItemTransactionDetail.Count})."));
                    InvokeAction(() =>
                    {
                        // PartyID is the supplier. If its text does not parse as a double, the
                        // line is skipped with no error but still takes its progress step.
                        if (double.TryParse(Transaction.PartyID.ToString(), out double supplierID))
                        {
                            // apenas para o artigos que não existem no UX_SD_Buy_SharingCost_BuyTransaction
                            if (!this.MyListUXSDBuySharingCostBuyTransactions.Any(any => any.ItemID == fe.ItemID && any.LineItemID == fe.LineItemID))
                                this.CalculateSharingCosts(supplierID, fe, false, Transaction.TransactionTaxIncluded, MyListUXSDBuySharingCostBuyTransactions);
                        }
                    });
                    InvokeAction(() => progressBarUserControl1.ProgressBarStepIncrement());
                    currentItem++;
                });

                /*
                 * Gerar documento
                 */
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage(_messageSaveFinalCosts));
                // Runs only after every line has been processed, so the saved list includes all of
                // them.
                InvokeAction(() => extensibilityHelper.SaveSharingCosts(Transaction, MyListUXSDBuySharingCostBuyTransactions));
                InvokeAction(() => progressBarUserControl1.ProgressBarStepIncrement());
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage(_messageSageFinalCostsDocument));
                // With an empty list, no document is created and its step is not taken; the
                // finally block fills the bar anyway.
                if (MyListUXSDBuySharingCostBuyTransactions.Count > 0)
                    InvokeAction(() =>
                    {
                        var responseRCSD = extensibilityHelper.CreateSharingCostsDocumentSage(Transaction, MyListUXSDBuySharingCostBuyTransactions, App._DocumentID, TransSerial);
                        progressBarUserControl1.ProgressBarStepIncrement();
                        // A non-OK status does not throw; it only clears success. The finally
                        // block then reverts the saved costs, and there is no document to delete
                        // because none was kept.
                        if (responseRCSD.Status == System.Net.HttpStatusCode.OK)
                            transactionSharingDocument = responseRCSD.Data;
                        else
                            success = false;
                    });
            }
            catch (OperationCanceledException)
            {
                // Cancellation is checked only at the start of each line, so once the loop ends,
                // saving and document creation run to completion.
                success = false;
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Process cancelled."));
            }
            catch (Exception ex)
            {
                success = false;
                // The text carries the inner exception message and the stack trace, and it is both
                // logged and shown in the label.
                var errorMessage = $"ExecuteFunction Message: {ex.Message}. InnerException: {ex.InnerException?.Message}. StackTrace: {ex.StackTrace}.";
                SmartApp.Logger.Error(errorMessage);
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage(errorMessage));
            }
            finally
            {
                Success = success;
                if (!success)
                {
                    InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Occorreu um erro no processamento."));

                    // Revert order: the cost-sharing document is deleted first, and only when one
                    // was created. The saved cost rows are deleted after it.
                    InvokeAction(() =>
                    {
                        progressBarUserControl1.LabelStatusProcessMessage(_messageSageFinalCostsDocumentRevert);
                        if (!(transactionSharingDocument is null))
                            itemTransactionController.Delete((S50cSys22.DocumentTypeEnum)transactionSharingDocument.TransactionType, transactionSharingDocument.TransDocument, transactionSharingDocument.TransSerial, transactionSharingDocument.TransDocNumber, "");
                    });

                    InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage(_messageSaveFinalCostsRevert));
                    // Runs on every failure, whatever step failed, including failures that happen
                    // before SaveSharingCosts has run.
                    InvokeAction(() => extensibilityHelper.DeleteSharingCosts(MyListUXSDBuySharingCostBuyTransactions));
                }

                // Fills the bar however many steps were actually taken, then signals the end to
                // listeners.
                InvokeAction(() => progressBarUserControl1.ProgressBarSetValue(ProgressBarMaximum));
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Processo terminado."));
                InvokeAction(() => RaiseProcessFinished());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Sets only scaling, margin, name and size; the progressBarUserControl1 used above comes
        /// from UserControlProgressBarFinal.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UserControlProgressBarCreateSharingCosts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "UserControlProgressBarCreateSharingCosts";
            this.Size = new System.Drawing.Size(618, 89);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
