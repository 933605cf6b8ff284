/*
 * Acts as the COM-visible entry point that the Sage 50c host drives, wiring SmartBuy handlers to
 * host events. The constructor turns the framework's assembly search folders into concrete paths
 * and hooks AssemblyResolve, so missing DLLs are loaded from those folders.
 * SetExtenderSystemEventHandler must succeed first: it creates App, initializes SmartApp and sets
 * ValidConfig from the license. Until then, SetExtenderEventHandler ignores every entity
 * registration. After that it routes each entity id to a lazily created handler that is reused.
 * Dispose unhooks the resolver and disposes the customer handler.
 */
using S50cBL22;
using System;
using System.Reflection;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Windows.Forms;
using S50cUtil22;
using System.Diagnostics;
using System.IO;
using Microsoft.VisualBasic;
using S50cSys22;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Sage50c;
using S50cBO22;
using VBA;

namespace SmartBuy.Sage50c
{
    /// <summary>
    /// The ProgId lets COM clients create this class by that name instead of by its GUID.
    /// </summary>
    [ProgId("JaldaZo.SmartBuy.Sage50c")]
    public class Extender : ISageExtender, IDisposable
    {
        #region     Global Enumerators, Constants, Variables

        /// <summary>
        /// Used as the message box caption when system initialization throws.
        /// </summary>
        public static string MsgTitle = "SmartBuy";



        #endregion

        #region     Common Objects

        /// <summary>
        /// Each handler stays null until its entity is first registered, and the same instance is
        /// reused afterwards.
        /// </summary>
        private Handlers.ItemHandler itemHandler;
        private Handlers.CustomerHandler customerHandler;
        private Handlers.BuyTransactionHandler buyTransactionHandler;
        private Handlers.SaleTransactionHandler saleTransactionHandler;
        private Handlers.SystemHandler _systemHandler;
        private Handlers.SystemInfoHandler systemInfoHandler;
        #endregion

        #region     Public Properties

        public App App { get; set; }

        /// <summary>
        /// Stays false until SetExtenderSystemEventHandler finishes initialization, and it gates
        /// every entity registration.
        /// </summary>
        public bool ValidConfig;

        #endregion

        #region     Private Properties

        private SmartFramework.Sage50c.Handlers.SageHandler SageHandler { get; set; }

        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so SmartApp already exists when the
        /// constructor reads its directory list.
        /// </summary>
        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp = new SmartFramework.Sage50c.SmartApp();

        #region     Initialize, SetExtenderEventHandler, SetExtenderSystemEventHandler

        /// <summary>
        /// Only the drive or share root of the base directory is kept, e.g. a base directory of
        /// C:\Apps\Sage\ gives C:\.
        /// </summary>
        private string BaseDirectoryRoot { get; set; } = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);

        private List<string> ListOfDirectories = new List<string>();

        public Extender()
        {
            // Every entry has its placeholder replaced with that root, e.g. an entry
            // "#BaseDirectoryRoot#Shared" becomes "C:\Shared".
            SmartApp.DirectoriesAssemblyResolve.ForEach(fe => ListOfDirectories.Add(fe.Replace("#BaseDirectoryRoot#", BaseDirectoryRoot)));
            // The handler stays attached for the whole AppDomain until Dispose removes it.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }
        /// <summary>
        /// The application key is not used, and an empty string is always returned.
        /// </summary>
        public string Initialize(string applicationKey)
        {
            return string.Empty;
        }

        public void SetExtenderEventHandler(string entityId, ExtenderEvents e)
        {
            // Entity registrations are dropped entirely when initialization failed or the license
            // was invalid.
            if (!ValidConfig) return;

            // Lower-casing makes the match case-insensitive; an id with no case is ignored.
            switch (entityId.ToLower())
            {
                case "buytransaction":
                    {
                        // The buy header and detail registrations share one handler instance,
                        // whichever arrives first creates it.
                        if (buyTransactionHandler == null) buyTransactionHandler = new Handlers.BuyTransactionHandler(SmartApp, App);

                        buyTransactionHandler.SetHeaderEventsHandler(e);
                    }
                    break;
                case "buytransactiondetail":
                    {
                        if (buyTransactionHandler == null) buyTransactionHandler = new Handlers.BuyTransactionHandler(SmartApp, App);

                        buyTransactionHandler.SetDetailEventsHandler(e);
                    }
                    break;
                case "saletransaction":
                    {
                        if (saleTransactionHandler == null) saleTransactionHandler = new Handlers.SaleTransactionHandler(SmartApp, App);

                        saleTransactionHandler.SetHeaderEventsHandler(e);
                    }
                    break;
                case "customer":

                    if (customerHandler == null) customerHandler = new Handlers.CustomerHandler();

                    customerHandler.SetEventHandler(e);

                    break;

                case "item":

                    if (itemHandler == null) itemHandler = new Handlers.ItemHandler(SmartApp);

                    itemHandler.SetEventHandler(e);

                    break;

                case "systeminfo":

                    if (systemInfoHandler == null) systemInfoHandler = new Handlers.SystemInfoHandler(SmartApp, App);

                    systemInfoHandler.SetEventHandler(e);

                    break;
            }
        }

        public object SetExtenderSystemEventHandler(S50cBL22.ExtenderSystemEvents e)
        {
            try
            {
                // An existing system handler is returned unchanged, with the App it was started
                // with, so handlers created later get that initialized App.
                if (_systemHandler != null) return _systemHandler;

                // App is created before SmartApp.Init so that it exists even when initialization
                // fails.
                App = new App(SmartApp);

                var resultDescription = string.Empty;

                SmartApp.displayErrors = false;

                // resultDescription is passed without ref, so the local stays empty after the call
                // and is not read again.
                SmartApp.Init(resultDescription, "SmartBUY", "v1.0.0", ignoreDataBase: true, smartSoft: false);

                // On failure null is returned and _systemHandler stays null, so a later call
                // retries the whole initialization.
                if (SmartApp.IsInitialized)
                {
                    App.Initialize();

                    SmartFramework.Sage50c.Controllers.UnityController.RegisterType<UserControlProgressBarSaveDocumentSharingCosts>();

                    // ValidConfig is set here, before any entity handler can be created.
                    ValidConfig = SmartApp.IsValidLicense;

                    SmartApp.Engine.Show();

                    _systemHandler = new Handlers.SystemHandler(SmartApp, App);
                    _systemHandler.SetEventHandler(e);

                    return _systemHandler;
                }
                    
                return null;

            }
            catch (Exception exc)
            {
                string innerException = exc.InnerException != null ? exc.InnerException.Message : string.Empty;

                // The exception details are shown to the user first, and then rethrown unchanged
                // to the host.
                SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice($"Message: {exc.Message}. Source: {exc.Source}. StackTrace: {exc.StackTrace}. InnerException: {innerException}", VbMsgBoxStyle.vbExclamation, MsgTitle);

                throw;
            }
        }

        /// <summary>
        /// Only the customer handler is disposed here; the assembly resolver is unhooked.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            if(customerHandler != null)
                customerHandler.Dispose();
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var assemblyName = new AssemblyName(args.Name).Name;

                // Directories are searched in list order, and the first existing Foo.dll is
                // loaded.
                foreach (var basePath in ListOfDirectories)
                {
                    var path = Path.Combine(basePath, assemblyName + ".dll");

                    if (File.Exists(path))
                        return Assembly.LoadFrom(path);
                }
            }
            catch (Exception)
            {
            }

            // Null tells the runtime the assembly was not found here, which also covers a parse or
            // load that threw.
            return null;
        }
        #endregion
    }
}
