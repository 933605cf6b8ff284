/*
 * Tests SmartBuy's App start-up against the shared test host; each test calls Reset first and then
 * runs Initialize or LoadSettings and checks the settings file and the Document table. The first
 * test runs Initialize twice and saves settings between the runs. This shows that RCSD is created
 * only once and is put ahead of the stored documents. The second test loads a settings file
 * written in the older one-document form.
 */
using SmartBuy.Models;
using System.IO;
using System.Reflection;
using Xunit;
using static SmartBuy.Tests.TestHost;

namespace SmartBuy.Tests
{
    public class AppTests
    {
        /// <summary>
        /// The stub's SetLocalSetttings without a key names the file after the type, so this is the
        /// file that holds a SettingsModel.
        /// </summary>
        readonly string settingsFile = Path.Combine(SettingsFolder, nameof(SettingsModel) + ".json");

        public AppTests()
        {
            Reset();
        }

        [Fact]
        public void Initialize_creates_RCSD_once_stores_settings_and_reads_debug_from_the_config_file()
        {
            // Removing RCSD first means the count of one at the end proves that two Initialize
            // runs inserted it only once.
            Query("DELETE FROM Document WHERE TransDocument = 'RCSD'");
            var config = Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), App.AppNameServiceConfigName);
            File.WriteAllText(config, "Debug=true");
            try
            {
                Assert.True(new App(SmartApp).Initialize());
                Assert.True(SmartApp.Debug);
                Assert.True(File.Exists(settingsFile));

                SmartApp.Settings.SetLocalSetttings(new SettingsModel { TransSerial = "2", TransDocuments = { "FC" } });
                var again = new App(SmartApp);
                again.Initialize();

                Assert.Equal("2", again.Settings.TransSerial);
                // The saved settings held only FC, so RCSD here comes from the second Initialize
                // and is placed first.
                Assert.Equal(new[] { "RCSD", "FC" }, again.Settings.TransDocuments);
                Assert.Equal(1L, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Document WHERE TransDocument = 'RCSD'")));
            }
            finally
            {
                // SmartApp is shared by the tests, so the config file and Debug are undone even
                // when an assertion fails.
                File.Delete(config);
                SmartApp.Debug = false;
            }
        }

        [Fact]
        public void An_old_settings_file_with_one_document_loads_into_the_document_list()
        {
            // The old format has a single TransDocument string and no TransDocuments list.
            File.WriteAllText(settingsFile, "{ \"TransSerial\": \"1\", \"TransDocument\": \"FC\", \"ShowSharingCostWindow\": false }");
            var app = new App(SmartApp);

            app.LoadSettings();

            Assert.Equal(new[] { "FC" }, app.Settings.TransDocuments);
            Assert.False(app.Settings.ShowSharingCostWindow);
        }
    }
}
