/*
 * Starts the extender as the host does, from a state with the RCSD document and a share table
 * removed and serial 2 in local settings. Checks that startup restores both and loads the
 * settings. Also checks that, with ValidConfig false, none of six screens gets a handler.
 */
using S50cBL22;
using SmartBuy.Models;
using SmartBuy.Sage50c;
using SmartBuy.Sage50c.Handlers;
using System;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    public class StartupTests
    {
        [Fact]
        public void The_host_starts_the_extender_which_creates_its_tables_and_RCSD_and_the_licence_gate_attaches_no_screen()
        {
            Reset();
            Query("DELETE FROM Document WHERE TransDocument = 'RCSD'");
            Query("DROP TABLE UX_SD_Buy_SharingCost_Item");
            SmartApp.Settings.SetLocalSetttings(new SettingsModel { TransSerial = "2" });
            var extender = new Extender();
            var system = new ExtenderSystemEvents();

            Assert.IsType<SystemHandler>(extender.SetExtenderSystemEventHandler(system));
            Assert.True(system.Raise("OnStartup").Success);
            Assert.IsType<SystemHandler>(extender.SetExtenderSystemEventHandler(system));
            Assert.Equal("2", extender.App.Settings.TransSerial);
            var screens = new[] { "item", "customer", "buytransaction", "buytransactiondetail", "saletransaction", "systeminfo" };
            // Each screen gets fresh events, and HasHandlers shows whether the extender attached
            // anything to it.
            var attached = Array.ConvertAll(screens, entity => { var events = new ExtenderEvents(); extender.SetExtenderEventHandler(entity, events); return events.HasHandlers; });

            // Startup adds RCSD back once and recreates the dropped table empty.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Document WHERE TransDocument = 'RCSD'")));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM UX_SD_Buy_SharingCost_Item")));
            Assert.False(extender.ValidConfig);
            Assert.All(attached, Assert.False);
        }
    }
}
