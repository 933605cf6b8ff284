/*
 * Keeps a list of cost-sharing rows for purchase documents in step with the purchase screen,
 * through the host's header and detail extension events. After SetHeaderEventsHandler and
 * SetDetailEventsHandler subscribe the handlers, HeaderEvents_OnInitialize must run first: it
 * captures the transaction manager that every other method reads. Line validation and header
 * validation compute shares for lines whose item is set up for the current supplier, and OnSave
 * writes the list through a progress form. Party changes and line removals edit the list directly.
 * The flags DocumentIsNew, DocumentIsLoading, DocumentSavingAlreadyExists and DocumentHasChanges
 * carry state between these events and decide which checks, menu actions and saves actually run.
 */
using NLog;
using SmartBuy.Helpers;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Interfaces;
using S50cBL22;
using S50cBO22;
using S50cCore22;
using S50cSys22;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SmartBuy.Sage50c.Forms;
using SmartBuy.Sage50c.Forms.Wizard.Import;
using SmartBuy.Localization;
using VBA;

namespace SmartBuy.Sage50c.Handlers
{
    internal class BuyTransactionHandler
    {
        #region Constants

        /// <summary>
        /// Being const lets these ids serve as case labels in HeaderEvents_OnMenuItem, and
        /// HeaderEvents_OnInitialize registers the same strings as menu ids, so the two places must
        /// stay equal.
        /// </summary>
        private const string _menuSharingCosts = "_menuSharingCosts";
        private const string _menuSharingCostsFix = "_menuSharingCostsFix";

        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Assigned only in HeaderEvents_OnInitialize; every other method dereferences its
        /// Transaction, so any event arriving before initialization would fail on a null reference.
        /// </summary>
        private BSOItemTransaction _transactionManager;

        private ExtenderEvents headerEvents;
        private ExtenderEvents detailEvents;
        /// <summary>
        /// Pending share rows for the open document, matched to lines by ItemID, LineItemID and
        /// LineItemSubID. A new empty list is created on OnNew and on a party change; OnLoad does
        /// not create one. The same list object goes to ExtensibilityHelper.CalculateSharingCosts
        /// and to the save form.
        /// </summary>
        private List<UX_SD_Buy_SharingCost_BuyTransaction> MyListUXSDBuySharingCostBuyTransactions;

        /// <summary>
        /// Set when a configured item line is processed or a line is removed, and cleared on a new
        /// document and on a party change. It gates the freight check in validation, the write in
        /// OnSave, and the finishing step in FixSharingDocument.
        /// </summary>
        private bool DocumentHasChanges;
        /// <summary>
        /// True from OnLoad until the next PartyChanged, so that first party change after a load is
        /// ignored instead of clearing the list.
        /// </summary>
        private bool DocumentIsLoading;
        /// <summary>
        /// True after OnNew and false after OnLoad; both sharing-cost menu actions do nothing while
        /// it is true, because they look up stored rows by the document number.
        /// </summary>
        private bool DocumentIsNew;

        #endregion Private Fields

        #region Properties

        public ISmartApp SmartApp { get; set; }
        public App App { get; set; }
        /// <summary>
        /// True after OnLoad and false after OnNew; header validation uses it to refuse changes to
        /// a loaded document that already has stored share rows.
        /// </summary>
        private bool DocumentSavingAlreadyExists { get; set; }

        #endregion Properties

        #region Constructors and destructors

        /// <summary>
        /// Only stores the context and settings; no events are wired until SetHeaderEventsHandler
        /// and SetDetailEventsHandler are called.
        /// </summary>
        public BuyTransactionHandler(ISmartApp smartApp, App app)
        {
            this.SmartApp = smartApp;
            this.App = app;
        }

        private readonly List<ItemTransactionDetail> ItemTransactionDetails = new List<ItemTransactionDetail>();

        #endregion Constructors and destructors

        #region Private methods

        /// <summary>
        /// Applies three gates in order: the document type must be in Settings.TransDocuments, the
        /// serial must equal Settings.TransSerial, and a UX_SD_Buy_SharingCost_Item row must exist
        /// for this item and supplier. A line fails silently at the first gate it misses. Only a
        /// line that passes all three marks the document changed and reaches CalculateSharingCosts.
        /// </summary>
        private void ProcessCalculateSharingCosts(double supplierID, ItemTransactionDetail item, bool showSharingCostWindow)
        {
            if ((App?.Settings?.TransDocuments != null) && (App.Settings.TransDocuments.Contains(this._transactionManager.Transaction.TransDocument)))
            {
                if (App?.Settings?.TransSerial == _transactionManager.Transaction.TransSerial)
                {
                    bool IsSupplierItem = false;
                    // A fresh database context is opened for each line and disposed after the
                    // query. Rows with an empty ItemID never match, so a blank item on the line
                    // cannot pair with them. ToList loads every matching row before counting.
                    using (DatabaseConnection db = new DatabaseConnection(SmartApp._connectionString))
                    {
                        IsSupplierItem = db.UX_SD_Buy_SharingCost_Item
                                            .Where(x => !string.IsNullOrEmpty(x.ItemID)
                                                     && x.ItemID == item.ItemID
                                                     && x.SupplierID == supplierID)
                                            .ToList()
                                            .Count > 0;
                    }

                    if (IsSupplierItem)
                    {
                        // The flag is set before the calculation runs, so it stays true even when
                        // the form later returns no data.
                        this.DocumentHasChanges = true;

                        CalculateSharingCosts(supplierID, item, showSharingCostWindow,
                         _transactionManager.Transaction.TransactionTaxIncluded);
                    }
                }
            }
        }

        /// <summary>
        /// Opens FormItemTab with the supplier, the line date, amount and quantity, then reads its
        /// data back. AddSharingCostPrice starts as the inverse of showSharingCostWindow and is
        /// read again after the dialog, so whatever value the form holds at that point decides the
        /// outcome.
        /// </summary>
        private void CalculateSharingCosts(double supplierID, ItemTransactionDetail item, bool showSharingCostWindow,
         bool transactionTaxIncluded)
        {
            using (FormItemTab formItemTab = new FormItemTab(this.SmartApp, true)
            {
                ShowIcon = false,
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable,
                ControlBox = true,
                SupplierID = supplierID,
                CurrentDate = item.CreateDate,
                UnitPrice = this._transactionManager.Transaction.TransactionTaxIncluded
                    ? item.TotalTaxIncludedAmount
                    : item.TotalAmount,
                Quantity = item.Quantity,
                ItemID = item.ItemID,
                IsDocumentView = false,
                AddSharingCostPrice = !showSharingCostWindow
            })
            {
                // When the window is hidden, GetData is still called on the form that was never
                // shown. In that case AddSharingCostPrice is true, so any non-null data is
                // applied.
                if (showSharingCostWindow)
                {
                    formItemTab.ShowDialog();
                }

                var data = formItemTab.GetData();

                // The results work out as follows. Null data does nothing. Non-null data with
                // AddSharingCostPrice true is always applied. With AddSharingCostPrice false, data
                // is applied only if the list already holds a row with the same ItemID, meaning an
                // item that was shared before gets recalculated.
                if ((data != null && formItemTab.AddSharingCostPrice) || (data != null && !formItemTab.AddSharingCostPrice && MyListUXSDBuySharingCostBuyTransactions.Any(a => a.ItemID == item.ItemID)))
                {
                    var helper = new ExtensibilityHelper(this.SmartApp);

                    helper.CalculateSharingCosts(
                        item,
                        transactionTaxIncluded,
                        data,
                        this.MyListUXSDBuySharingCostBuyTransactions);
                }
            }
        }

        /// <summary>
        /// Shows the stored share rows for the document key (type, serial, number) when any exist.
        /// Otherwise, with runFixIfEmpty set, it attempts a silent FixSharingDocument and, on
        /// success, calls itself once with false. The false argument rules out a second fix attempt
        /// and any further recursion. Every other outcome shows the same "no data" message.
        /// </summary>
        private void HandleSharingCosts(bool runFixIfEmpty)
        {
            if (new ExtensibilityHelper(this.SmartApp).GetUXSDBuySharingCostBuyTransaction(
                _transactionManager.Transaction.TransDocument,
                _transactionManager.Transaction.TransSerial,
                (long)_transactionManager.Transaction.TransDocNumber
                ).Count > 0)
            {
                using (FormBuyTransactionSharingCost formBuyTransactionSharingCost = new FormBuyTransactionSharingCost(this.SmartApp)
                {
                    ShowIcon = false,
                    FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable,
                    ControlBox = true,
                    Document = string.Format("{0}-{1}-{2}",
                             _transactionManager.Transaction.TransDocument,
                             _transactionManager.Transaction.TransSerial,
                             _transactionManager.Transaction.TransDocNumber)
                })
                {
                    formBuyTransactionSharingCost.ShowDialog();
                }
            }
            else
            {
                if (runFixIfEmpty)
                {
                    // A silent fix returns true only when at least one line was processed with
                    // changes and the transaction was finished, so the recursive call should then
                    // find rows to show.
                    if (FixSharingDocument(true))
                    {
                        HandleSharingCosts(false);
                        return;
                    }
                    SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                        Global.InfoNoDataDocumentPartitionCost,
                        VbMsgBoxStyle.vbExclamation,
                        Extender.MsgTitle);
                }
                else
                {
                    SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                        Global.InfoNoDataDocumentPartitionCost,
                        VbMsgBoxStyle.vbExclamation,
                        Extender.MsgTitle);
                }
            }
        }

        /// <summary>
        /// Fills in shares for lines that have no matching row. It needs a numeric, non-zero party
        /// id and an existing list whose count differs from the line count. For example, 3 lines
        /// with 2 rows means each line lacking an exact ItemID/LineItemID/LineItemSubID match is
        /// processed. With 3 rows and 3 lines nothing is checked, even if the rows pair
        /// differently.
        /// </summary>
        private void AddMissingSharingCosts(S50cBO22.ItemTransaction transaction)
        {
            double supplierID;
            // PartyID is converted through its string form. A value that does not parse, or that
            // parses to zero, is taken as no supplier, and the method does nothing.
            if (double.TryParse(this._transactionManager.Transaction.PartyID.ToString(), out supplierID) && supplierID != 0)
            {
                if ((this.MyListUXSDBuySharingCostBuyTransactions != null) && (this.MyListUXSDBuySharingCostBuyTransactions.Count != transaction.Details.Count))
                {
                    var details = transaction.Details.Cast<ItemTransactionDetail>().ToList();

                    details.ForEach(fe =>
                    {
                        if (MyListUXSDBuySharingCostBuyTransactions.FirstOrDefault(fod => fod.ItemID == fe.ItemID
                                                                                       && fod.LineItemID == fe.LineItemID
                                                                                       && fod.LineItemSubID == fe.LineItemSubID) == null)
                        {
                            // Uses the configured window setting, so the user may see one dialog
                            // for each missing line.
                            ProcessCalculateSharingCosts(supplierID, fe, App.Settings.ShowSharingCostWindow);
                        }
                    });
                }
            }
        }

        #endregion Private methods

        #region Events handling

        /// <summary>
        /// Each call adds the handlers again, and a second call on the same events object would
        /// make every handler run twice.
        /// </summary>
        public void SetHeaderEventsHandler(ExtenderEvents e)
        {
            headerEvents = e;

            headerEvents.OnInitialize += HeaderEvents_OnInitialize;
            headerEvents.OnNew += HeaderEvents_OnNew;
            headerEvents.OnLoad += HeaderEvents_OnLoad;
            headerEvents.OnValidating += HeaderEvents_OnValidating;
            headerEvents.OnSave += HeaderEvents_OnSave;
            headerEvents.OnMenuItem += HeaderEvents_OnMenuItem;
        }

        /// <summary>
        /// Only initialization and line validation are hooked on the detail events; removals arrive
        /// through the transaction manager instead.
        /// </summary>
        public void SetDetailEventsHandler(ExtenderEvents e)
        {
            detailEvents = e;

            detailEvents.OnInitialize += DetailEvents_OnInitialize;
            detailEvents.OnValidating += DetailEvents_OnValidating;
        }

        private void HeaderEvents_OnInitialize(object sender, ExtenderEventArgs e)
        {
            // The host hands over the purchase screen's transaction manager; its party and line
            // removal events keep the share list in step with the document.
            var properties = (ExtendedPropertyList)e.data;
            _transactionManager = (BSOItemTransaction)properties.get_Value("TransactionManager");
            _transactionManager.PartyChanged += _transactionManager_PartyChanged;
            _transactionManager.ItemTransactionDetailRemoved += _transactionManager_ItemTransactionDetailRemoved;

            // These ids come back as e.data in HeaderEvents_OnMenuItem; the first two are local
            // constants and the last two are App constants.
            var menuItems = new ExtenderMenuItems();
            menuItems.Add(_menuSharingCosts, Global.LabelSharingCost);
            menuItems.Add(_menuSharingCostsFix, Global.LabelSharingCostConfiguration);
            menuItems.Add(App._FunctionGenerateSharingCostsForMissingItems, Global.TableCostAnalysis);
            menuItems.Add(App._FunctionImportDocuments, Global.LabelDocAssistant);

            e.result.ResultData = menuItems;
            // The host reads Success from the result; the menu list travels in ResultData.
            e.result.SetPropertyIgnoreCase("Success", true);
            e.result.ResultMessage = string.Empty;
        }

        /// <summary>
        /// Resets all per-document state for a blank document. Because the list is created here,
        /// line validation on a new document has a non-null list to work with.
        /// </summary>
        private void HeaderEvents_OnNew(object Sender, ExtenderEventArgs e)
        {
            try
            {
                this.SmartApp.Logger.Info("BuyTransactionHandler: HeaderEvents_OnNew");
                this.MyListUXSDBuySharingCostBuyTransactions = new List<UX_SD_Buy_SharingCost_BuyTransaction>();
                this.DocumentHasChanges = false;
                this.DocumentSavingAlreadyExists = false;

                this.DocumentIsNew = true;
            }
            catch (Exception ex)
            {
                this.SmartApp.Logger.Error(ex, "HeaderEvents_OnNew error. Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".");

                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                    Global.ErrorGeneric,
                    VbMsgBoxStyle.vbExclamation,
                    Extender.MsgTitle);
            }
        }

        private void HeaderEvents_OnMenuItem(object sender, ExtenderEventArgs e)
        {
            try
            {
                // The menu id arrives as the raw event data and is cast straight to string.
                string menuId = (string)e.data;

                switch (menuId)
                {
                    case _menuSharingCosts:
                        // A new document has no stored number or rows yet, so both sharing-cost
                        // actions are skipped without any message.
                        if (!this.DocumentIsNew)
                        {
                            HandleSharingCosts(true);
                        }
                        break;

                    case _menuSharingCostsFix:
                        if (!this.DocumentIsNew)
                        {
                            FixSharingDocument();
                        }
                        break;

                    case App._FunctionGenerateSharingCostsForMissingItems:
                        new Helper().ProcessGenerateSharingCostsForMissingItems();
                        break;

                    case App._FunctionImportDocuments:
                        using (var f = new ImportWizardForm(this.SmartApp, this.App))
                        {
                            f.ShowDialog();
                        }
                        break;

                    default:
                        break;
                }

                // Runs after the switch for every id, including ids already handled above, so
                // FuncPOS sees all menu clicks.
                new FuncPOS(this.SmartApp).OnFuncPOS(menuId);
            }
            catch (Exception ex)
            {
                this.SmartApp.Logger.Error(ex, "HeaderEvents_OnMenuItem error: Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty));

                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                    Global.ErrorGeneric,
                    VbMsgBoxStyle.vbExclamation,
                    Extender.MsgTitle);
            }
        }

        /// <summary>
        /// Returns true only when shares were created and the transaction was finished. It returns
        /// false when rows already exist, when no supplier is set, when the user answers anything
        /// but Yes, or when no line qualifies. In silent mode every message box and the
        /// confirmation are skipped, so processing starts directly.
        /// </summary>
        private bool FixSharingDocument(bool silent = false)
        {
            double supplierID;

            this.SmartApp.Logger.Info($"BuyTransactionHandler: FixSharingDocument(silent={silent}) - Doc {this._transactionManager.Transaction.TransDocument}-{this._transactionManager.Transaction.TransSerial}-{this._transactionManager.Transaction.TransDocNumber}");
            if (new ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostBuyTransaction(
                        _transactionManager.Transaction.TransDocument,
                        _transactionManager.Transaction.TransSerial,
                         (long)_transactionManager.Transaction.TransDocNumber
                    ).Count() > 0)
            {
                if (!silent)
                {
                    MessageBox.Show(Global.InfoDocumentPartitionCostAlreadyExists, Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return false;
            }

            if (!(double.TryParse(this._transactionManager.Transaction.PartyID.ToString(), out supplierID) && supplierID != 0))
            {
                if (!silent)
                {
                    MessageBox.Show(Global.ErrorCannotGetSupplierID, Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }

            if (!silent)
            {
                // Both No and Cancel abort, since only Yes lets the lines be processed.
                DialogResult answer = MessageBox.Show(Global.InfoNoDataDocumentPartitionCostCreateNew, Extender.MsgTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (answer != DialogResult.Yes)
                {
                    return false;
                }
            }

            // Lines with a null or blank ItemID are skipped. The window is forced off, so
            // AddSharingCostPrice is true and each qualifying line is computed without a dialog.
            _transactionManager.Transaction.Details.Cast<ItemTransactionDetail>().ToList().ForEach(detail =>
            {
                if (detail.ItemID != null && detail.ItemID.Trim() != string.Empty)
                {
                    ProcessCalculateSharingCosts(supplierID, detail, false);
                }
            });

            // The flag is not reset before the loop, so a change recorded earlier in the session
            // also leads to the finish call and a true result.
            if (DocumentHasChanges)
            {
                if (!silent)
                {
                    MessageBox.Show(Global.InfoDocumentPartitionCostCreatedNewWillBeCreated, Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                _transactionManager.TransactionFinishCompleted(true);
                return true;
            }

            this.SmartApp.Logger.Info("BuyTransactionHandler: FixSharingDocument finished");
            return false;
        }

        /// <summary>
        /// Success starts true and is written back in finally, so the early return still reports
        /// false to the host. Deletions skip every check. A loaded document with stored rows is
        /// refused. A changed document of the configured type and serial with pending rows and a
        /// positive freight total is refused. In both the refused freight case and the accepted
        /// case, missing shares are still added afterwards.
        /// </summary>
        private void HeaderEvents_OnValidating(object sender, ExtenderEventArgs e)
        {
            bool success = true;

            ItemTransaction transaction = null;

            try
            {
                this.SmartApp.Logger.Info("BuyTransactionHandler: HeaderEvents_OnValidating");
                var properties = (ExtendedPropertyList)e.data;
                transaction = (ItemTransaction)properties.get_Value("Data");

                if (!(bool)properties.get_Value("ForDeletion"))
                {
                    if (App.Settings.TransDocuments.Contains(transaction.TransDocument))
                    {
                        // The lookup hits the database only for loaded documents, because the
                        // short-circuit stops at the flag for new ones.
                        if (DocumentSavingAlreadyExists && new ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostBuyTransaction(
                            transaction.TransDocument,
                            transaction.TransSerial,
                            (long)transaction.TransDocNumber).Count() > 0)
                        {
                            // The #appname# placeholder in the localized message is replaced with
                            // the application name.
                            SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorCannotChangeSmartBuyDoc.Replace("#appname#", SmartApp._appName), VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
                            success = false;
                            return;
                        }

                        if (App.Settings.TransDocuments.Contains(transaction.TransDocument) && (App.Settings.TransSerial == transaction.TransSerial) && DocumentHasChanges)
                        {
                            // The freight check only runs when the list is non-empty; a null list
                            // makes the comparison false, so the check passes.
                            if (MyListUXSDBuySharingCostBuyTransactions?.Count > 0 && transaction.TotalFreightAmount > 0)
                            {
                                success = false;
                                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorTotalFreightAmountBiggerThanZero.Replace(
                                    "#appname#", SmartApp._appName), VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
                            }
                        }
                    }

                    //add missing sharing costs, not when the document is being deleted
                    AddMissingSharingCosts(transaction);
                }
            }
            catch (Exception ex)
            {
                success = false;
                this.SmartApp.Logger.Error(ex, "HeaderEvents_OnValidating error. Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".");
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                    Global.ErrorGeneric, VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }
            finally
            {
                if (e.result is ExtendedEventResult)
                {
                    e.result.SetPropertyIgnoreCase("Success", success);
                }
            }
        }

        /// <summary>
        /// Writes the pending rows only for the configured document type and serial, and only when
        /// something changed. The progress form's Success becomes the event result. Any other
        /// document leaves Success true without writing anything.
        /// </summary>
        private void HeaderEvents_OnSave(object sender, ExtenderEventArgs e)
        {
            bool success = true;

            ItemTransaction transaction = null;

            try
            {
                this.SmartApp.Logger.Info("BuyTransactionHandler: HeaderEvents_OnSave");
                var properties = (ExtendedPropertyList)e.data;
                transaction = (ItemTransaction)properties.get_Value("Data");

                if (App.Settings.TransDocuments.Contains(transaction.TransDocument) && (App.Settings.TransSerial == transaction.TransSerial) && DocumentHasChanges)
                {
                    using (FormProgressBarSaveDocumentSharingCosts form =
                     new FormProgressBarSaveDocumentSharingCosts
                     {
                         Transaction = transaction,
                         MyListUXSDBuySharingCostBuyTransactions = this.MyListUXSDBuySharingCostBuyTransactions,
                         TransSerial = this.App.Settings.TransSerial
                     })
                    {
                        form.ShowDialog();
                        success = form.Success;
                    }

                    // Failure inside the form shows only the generic message, with no details from
                    // the form.
                    if (!success)
                        SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(Global.ErrorGeneric, VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
                }
            }
            catch (Exception ex)
            {
                success = false;
                this.SmartApp.Logger.Error(ex, "HeaderEvents_OnSave error. Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".");
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                    Global.ErrorGeneric, VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }
            finally
            {
                if (e.result is ExtendedEventResult)
                {
                    e.result.SetPropertyIgnoreCase("Success", success);
                }
            }
        }

        /// <summary>
        /// Marks the document as an existing one; the share list is not replaced here, and
        /// DocumentHasChanges keeps its previous value.
        /// </summary>
        private void HeaderEvents_OnLoad(object sender, ExtenderEventArgs e)
        {
            this.DocumentIsLoading = true;
            this.DocumentSavingAlreadyExists = true;
            this.DocumentIsNew = false;
        }

        /// <summary>
        /// Only the local detail cache is cleared; the share list is left untouched.
        /// </summary>
        private void DetailEvents_OnInitialize(object sender, ExtenderEventArgs e)
        {
            this.SmartApp.Logger.Info("BuyTransactionHandler: DetailEvents_OnInitialize");
            this.ItemTransactionDetails.Clear();
        }

        /// <summary>
        /// Runs the share calculation for the line being validated, using the configured window
        /// setting. Missing event data is only logged, without telling the user, and a zero or
        /// non-numeric party skips the line silently.
        /// </summary>
        private void DetailEvents_OnValidating(object sender, ExtenderEventArgs e)
        {
            try
            {
                this.SmartApp.Logger.Info("BuyTransactionHandler: DetailEvents_OnValidating");

                if (e != null && e.data != null)
                {
                    var properties = (ExtendedPropertyList)e.data;
                    if (properties != null && properties.get_Value("Data") != null)
                    {
                        double supplierID;
                        if (double.TryParse(this._transactionManager.Transaction.PartyID.ToString(), out supplierID) && supplierID != 0)
                        {
                            ItemTransactionDetail item = (ItemTransactionDetail)properties.get_Value("Data");

                            ProcessCalculateSharingCosts(supplierID, item, this.App.Settings.ShowSharingCostWindow);
                        }
                    }
                    else
                    {
                        this.SmartApp.Logger.Error("properties.get_Value(\"Data\") is null");
                    }
                }
                else
                {
                    this.SmartApp.Logger.Error("e.get_data() is null");
                }
            }
            catch (Exception ex)
            {
                this.SmartApp.Logger.Error(ex, "DetailEvents_OnValidating error. Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".");

                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                    Global.ErrorGeneric, VbMsgBoxStyle.vbExclamation, Extender.MsgTitle);
            }
        }

        /// <summary>
        /// The first change after a load only clears DocumentIsLoading. Any later change discards
        /// all pending rows and clears DocumentHasChanges, so OnSave writes nothing until a line is
        /// validated again. The warning appears only when the document already has lines.
        /// </summary>
        private void _transactionManager_PartyChanged(double PartyID)
        {
            try
            {
                this.SmartApp.Logger.Info($"BuyTransactionHandler: PartyChanged -> PartyID={PartyID}");
                if (this.DocumentIsLoading)
                {
                    this.DocumentIsLoading = false;
                }
                else
                {
                    this.MyListUXSDBuySharingCostBuyTransactions = new List<UX_SD_Buy_SharingCost_BuyTransaction>();

                    if (this._transactionManager?.Transaction?.Details?.Count > 0)
                    {
                        SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                            Global.InfoDocumentPartitionCostWillBeRemovedPartyChanged,
                            VbMsgBoxStyle.vbExclamation,
                            Extender.MsgTitle);

                        this.SmartApp.Logger.Info($"_transactionManager_PartyChanged: Document Partition Cost will not be saved due to Party change. PartyID: {PartyID}.");
                    }

                    this.DocumentHasChanges = false;
                }
            }
            catch (Exception ex)
            {
                this.SmartApp.Logger.Error(ex, "_transactionManager_PartyChanged error. Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".");

                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                    Global.ErrorGeneric,
                    VbMsgBoxStyle.vbExclamation,
                    Extender.MsgTitle);
            }
        }

        private void _transactionManager_ItemTransactionDetailRemoved(int LineItemID, int LineItemSubID)
        {
            try
            {
                this.SmartApp.Logger.Info($"BuyTransactionHandler: DetailRemoved -> LineItemID={LineItemID}, SubID={LineItemSubID}");
                this.MyListUXSDBuySharingCostBuyTransactions.Where(x => x.LineItemID == LineItemID && x.LineItemSubID == LineItemSubID).ToList().ForEach(line =>
                {
                    this.MyListUXSDBuySharingCostBuyTransactions.Remove(line);
                });

                this.MyListUXSDBuySharingCostBuyTransactions.Where(x => x.LineItemID >= LineItemID).ToList().ForEach(line =>
                {
                    line.LineItemID -= 1;
                });

                // Removal always marks the document changed, even when no row matched the removed
                // line.
                this.DocumentHasChanges = true;
            }
            catch (Exception ex)
            {
                this.SmartApp.Logger.Error(ex, "_transactionManager_ItemTransactionDetailRemoved error. Message: " + ex.Message + ". InnerException: " +
                    (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".");

                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(
                   Global.ErrorGeneric,
                    VbMsgBoxStyle.vbExclamation,
                    Extender.MsgTitle);
            }
        }

        #endregion Events handling
    }
}
