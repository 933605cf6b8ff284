/*
 * Creates the add-in's database objects by running an embedded SQL script on the main data
 * provider, one batch at a time.
 */
using SmartFramework.Core.Controllers;
using SmartFramework.Sage50c.Interfaces;
using S50cData22;
using System;
using System.Data.OleDb;
using System.Linq;
using SmartBuy.Properties;

namespace SmartBuy.Helpers
{
    public class SQL
    {
        ISmartApp SmartApp;

        public SQL(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        /// <summary>
        /// The script is split at each occurrence of the text "go", empty pieces are dropped and
        /// the rest run in order. An empty resource returns true. The first exception skips the
        /// remaining batches, is logged and returns false; batches that already ran stay applied.
        /// </summary>
        public bool CreateTables()
        {
            bool isSuccess = true;

            try
            {
                if (!string.IsNullOrEmpty(Resources.smartBuy))
                {
                    Resources.smartBuy.Split(new string[] { "go" }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(fe => SmartApp.Engine.DataManager.MainProvider.Execute(fe));
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error($"Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.");

                isSuccess = false;
            }

            return isSuccess;
        }
    }
}
