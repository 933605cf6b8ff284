using S50cDL22;
using SmartBuy.Helpers;
using SmartFramework.Sage50c;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartBuy.Tests
{
    /// <summary>One framework application over the stand-in database, started as the host starts it
    /// (behind the licence gate), and helpers that lay test data and answer dialogs.</summary>
    public static class TestHost
    {
        public static readonly string SettingsFolder = Path.Combine(Path.GetTempPath(), "smartbuy-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly ISmartApp SmartApp = Start();

        static ISmartApp Start()
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("pt-PT");
            Environment.SetEnvironmentVariable("SMARTBUY_SETTINGS_DIR", SettingsFolder);
            var smartApp = new SmartApp();
            smartApp.Init(string.Empty, "SmartBUY", "v1.0.0", ignoreDataBase: true, smartSoft: false);
            new SQL(smartApp).CreateTables();
            HostMessages();
            return smartApp;
        }

        /// <summary>Empties the local settings, documents, rules and master data; adds two items, supplier 1 (EUR) and two cost types.</summary>
        public static void Reset()
        {
            _ = SmartApp;
            foreach (var settings in Directory.GetFiles(SettingsFolder, "*.json")) File.Delete(settings);
            foreach (var table in new[] { "UX_SD_Buy_SharingCost_Type", "UX_SD_Buy_SharingCost_Item", "UX_SD_Buy_SharingCost_BuyTransaction",
                "UX_SD_Buy_SharingCost_BuyTransaction_Info_Line", "UX_SD_Buy_SharingCost_BuyTransaction_Info_Total", "UX_SD_Buy_SharingCost_BuyTransaction_Info_Type",
                "BuyTransaction", "BuyTransactionDetails", "StockHistory", "BuyShareOtherCostsDetails", "Item", "ItemNames", "Supplier", "Document" })
                Database.Execute("DELETE FROM " + table);
            Database.Execute("INSERT INTO Document VALUES ('FC', 'Fatura de compra', 0, NULL), ('RCSD', 'Custos', 0, NULL)");
            Database.Execute("INSERT INTO Item (ItemID, Description, SalePrice) VALUES ('A1', 'Artigo 1', 10), ('A2', 'Artigo 2', 20), ('FRETE', 'Frete', 0), ('SEGURO', 'Seguro', 0)");
            Database.Execute("INSERT INTO ItemNames VALUES ('A1', 'PT', 'Artigo 1'), ('A2', 'PT', 'Artigo 2')");
            Database.Execute("INSERT INTO Supplier VALUES (1, 'Fornecedor 1', 'EUR'), (2, 'Fornecedor 2', 'USD')");
            Database.Execute("INSERT INTO UX_SD_Buy_SharingCost_Type (id, desig, ItemID, active) VALUES (1, 'Frete', 'FRETE', 1), (2, 'Seguro', 'SEGURO', 1)");
        }

        /// <summary>The named control inside a window or control.</summary>
        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>Raises a control's event as the control itself does when the user acts (its protected On… method).</summary>
        public static void Raise(Control control, string method, EventArgs e) =>
            control.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { e });

        /// <summary>Types a text into a grid cell and ends the edit.</summary>
        public static void Edit(DataGridView grid, string column, int row, string text)
        {
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        /// <summary>Collects the host's front-office messages instead of showing them.</summary>
        public static List<string> HostMessages()
        {
            var messages = new List<string>();
            S50cCore22.CoreGlobalSettings.Answer = (prompt, style) => { messages.Add(prompt); return VBA.VbMsgBoxResult.vbOK; };
            return messages;
        }

        public static DataTable Query(string sql, params (string name, object value)[] parameters) =>
            Database.Query(sql, parameters.Select(p => Database.Parameter(p.name, p.value)).ToArray());

        public static object Scalar(string sql, params (string name, object value)[] parameters) => Query(sql, parameters).Rows[0][0];

        /// <summary>Runs the action; each modal window that opens meanwhile is handed to answer (default: closed).
        /// Returns the titles of the windows seen.</summary>
        public static List<string> WithDialogs(Action action, Action<Form> answer = null)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            Exception failure = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && handled.Add(f)).ToList())
                    {
                        seen.Add(form.Text);
                        // Answered from the message loop, so that windows the answer opens are answered too.
                        form.BeginInvoke(new Action(() =>
                        {
                            try { (answer ?? (f => f.Close()))(form); }
                            catch (Exception ex) { failure = failure ?? ex; form.Close(); }
                        }));
                    }
                };
                timer.Start();
                action();
            }
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            return seen;
        }
    }
}
