/*
 * Writes the edited cost-sharing grid back through ExtensibilityHelper as a progress-bar task.
 * ExecuteFunction first updates the grid rows in one call. It then adds each table line and each
 * observation type one at a time, and finally saves the observation total, taking one progress
 * step per write. On error or cancellation it only reports the failure, and writes already made
 * are left in place. In every case, the finally block fills the bar and raises ProcessFinished.
 */
using SmartFramework.Core.Interfaces;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces.UserControls;
using SmartFramework.Sage50c.Views.UserControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SmartBuy.Helpers;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public class UserControlProgressBarSaveGridSharingCosts : UserControlProgressBarFinal
    {
        #region Private fields

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Public Properties

        /// <summary>
        /// Rows updated in a single call at the start.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction> DataGrid { get; set; }
        /// <summary>
        /// Table lines added one by one; may be null, in which case that stage is skipped and
        /// counts zero steps.
        /// </summary>
        public List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> DataGridLine { get; set; }
        /// <summary>
        /// Item1 holds the observation types, added one by one, and Item2 the total, saved last.
        /// Unlike DataGridLine, neither the tuple nor Item1 may be null, or computing the maximum
        /// throws and the run ends as an error.
        /// </summary>
        public Tuple<List<UX_SD_Buy_SharingCost_BuyTransaction_Info_Type>, UX_SD_Buy_SharingCost_BuyTransaction_Info_Total> DataObservations { get; set; }
        #endregion

        #region Public Constructors

        public UserControlProgressBarSaveGridSharingCosts()
        {
            InitializeComponent();

        }

        #endregion

        #region Public Methods

        public override void ExecuteFunction(CancellationToken cancellationToken)
        {
            var extensibilityHelper = new ExtensibilityHelper(SmartApp);
            var success = true;
            try
            {
                /*
                 * atualização dos custos da tabela.
                 */
                ProgressBarMaximum = 1 + (DataGridLine is null ? 0 : DataGridLine.Count) + DataObservations.Item1.Count + 1;
                InvokeAction(() => progressBarUserControl1.ProgressBarSetMaximum(ProgressBarMaximum));
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Processo iniciado."));
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("A actualizar custos."));
                InvokeAction(() => extensibilityHelper.UpdateUXSDBuySharingCostBuyTransaction(DataGrid));
                InvokeAction(() => progressBarUserControl1.ProgressBarStepIncrement());
                var currentItem = 1;
                // The null-conditional call skips this stage when DataGridLine is null, matching
                // the zero counted in the maximum.
                DataGridLine?.ForEach((fe) =>
                {
                    InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage($"A processar linha da tabela {currentItem} de {DataGridLine.Count}."));
                    InvokeAction(() => extensibilityHelper.AddUXSDBuySharingCostBuyTransactionInfoLine(fe));
                    InvokeAction(() => progressBarUserControl1.ProgressBarStepIncrement());
                    currentItem++;


                });

                // Reset so that the observation label starts again at 1.
                currentItem = 1;
                DataObservations.Item1.ForEach((fe) =>
                {
                    InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage($"A processar observação {currentItem} de {DataObservations.Item1.Count}."));
                    InvokeAction(() => extensibilityHelper.AddUXSDBuySharingCostBuyTransactionInfoType(fe));
                    InvokeAction(() => progressBarUserControl1.ProgressBarStepIncrement());
                    currentItem++;
                });


                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("A gravar total."));
                // The total is written only after every observation type has been added.
                InvokeAction(() => extensibilityHelper.AddUXSDBuySharingCostBuyTransactionInfoTotal(DataObservations.Item2));
                InvokeAction(() => progressBarUserControl1.ProgressBarStepIncrement());
            }
            catch (OperationCanceledException)
            {
                success = false;
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Process cancelled."));
            }
            catch (Exception ex)
            {
                success = false;
                var errorMessage = $"ExecuteFunction Message: {ex.Message}. InnerException: {ex.InnerException?.Message}. StackTrace: {ex.StackTrace}.";
                SmartApp.Logger.Error(errorMessage);
                InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage(errorMessage));
            }
            finally
            {
                Success = success;
                // Only the label changes here; Success tells the caller how the run ended.
                if (!success)
                    InvokeAction(() => progressBarUserControl1.LabelStatusProcessMessage("Occorreu um erro no processamento."));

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
