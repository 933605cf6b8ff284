// The host example (stand-in for the host ERP's start, not the ERP): finds the class with the
// plug-in's ProgId in SmartBuy.Sage50c.dll, creates it, starts it as the host does, hands it each
// screen's events and prints what the plug-in did.
using S50cBL22;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace SageHost
{
    public static class Program
    {
        public static int Main()
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-PT");
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartBuy.Sage50c.dll"));
            var type = plugin.GetTypes().Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == "JaldaZo.SmartBuy.Sage50c");
            var extender = (ISageExtender)Activator.CreateInstance(type);
            extender.Initialize(string.Empty);

            var settingsFile = Path.Combine(Environment.GetEnvironmentVariable("SMARTBUY_SETTINGS_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmartBUY"), "SettingsModel.json");
            bool hadSettings = File.Exists(settingsFile), hadDocument = RcsdExists();

            var systemEvents = new ExtenderSystemEvents();
            var systemHandler = extender.SetExtenderSystemEventHandler(systemEvents);
            if (systemHandler == null)
            {
                Console.WriteLine("The plug-in did not start.");
                return 1;
            }
            Console.WriteLine($"Start-up: {systemHandler.GetType().Name}, tables {(systemEvents.Raise("OnStartup").Success ? "ready" : "NOT created")}.");
            var smartApp = ((dynamic)extender).SmartApp;
            Console.WriteLine($"Document RCSD: {(hadDocument ? "already there" : RcsdExists() ? "created" : "MISSING")}.");
            Console.WriteLine($"Settings {settingsFile}: {(hadSettings ? "read" : File.Exists(settingsFile) ? "written" : "MISSING")}.");
            Console.WriteLine($"Debug: {smartApp.Debug}.");

            foreach (var entity in new[] { "item", "customer", "buytransaction", "buytransactiondetail", "saletransaction", "systeminfo" })
            {
                var events = new ExtenderEvents();
                extender.SetExtenderEventHandler(entity, events);
                Console.WriteLine($"Screen {entity}: {(events.HasHandlers ? "handler attached" : "no handler attached (the licence check refused)")}.");
            }

            NLog.LogManager.Flush();
            string log = Path.Combine((string)smartApp.Settings.Folder, "SmartBUY.log");
            Console.WriteLine($"Log {log}:");
            foreach (var line in File.Exists(log) ? File.ReadLines(log).Reverse().Take(5).Reverse() : Enumerable.Empty<string>())
                Console.WriteLine("  " + line);
            ((IDisposable)extender).Dispose();
            return 0;
        }

        static bool RcsdExists() => S50cDL22.Database.Query("SELECT TransDocument FROM Document WHERE TransDocument = 'RCSD'").Rows.Count > 0;
    }
}
