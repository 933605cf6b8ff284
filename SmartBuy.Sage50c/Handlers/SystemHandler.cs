/*
 * Hooks the host's start-up event so that the plug-in's tables get created through SQL, which is
 * built on the SmartApp passed to the constructor. SetEventHandler must be called before start-up,
 * or nothing is subscribed.
 */
using S50cBL22;
using SmartBuy.Helpers;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Interfaces;

namespace SmartBuy.Sage50c.Handlers
{
    /// <summary>
    /// Answers the host's system events; at start-up it creates the plug-in's tables.
    /// </summary>
    public class SystemHandler
    {
        private ExtenderSystemEvents _myEvents;

        public ISmartApp SmartApp { get; set; }
        public App App { get; set; }

        public SystemHandler(ISmartApp smartApp, App app)
        {
            this.SmartApp = smartApp;
            this.App = app;
        }

        public void SetEventHandler(ExtenderSystemEvents e)
        {
            _myEvents = e;
            _myEvents.OnStartup += myEvents_OnStartup;
        }

        private void myEvents_OnStartup(object Sender, ExtenderEventArgs e)
        {
            // Whatever CreateTables returns becomes the start-up event's Success value.
            e.result.SetPropertyIgnoreCase("Success", new SQL(SmartApp).CreateTables());
        }
    }
}
