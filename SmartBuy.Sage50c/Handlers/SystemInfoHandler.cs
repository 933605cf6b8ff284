/*
 * Extends the host's system parameters screen with a settings panel and a profiles panel, and ties
 * them to the screen's life cycle. SetEventHandler subscribes three events. OnInitialize builds
 * both panels only when the host's data names a management console, and the validating and save
 * handlers later work on the settings panel kept in a field. Without that console no panel exists,
 * so validation reports success and save stores nothing, while both still answer Success.
 */
using S50cBL22;
using SmartBuy.Models;
using SmartBuy.Sage50c.Forms.Settings;
using SmartBuy.Sage50c.Forms.UserControls;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Interfaces;

namespace SmartBuy.Sage50c.Handlers
{
    /// <summary>
    /// Adds the plug-in's settings and the import profile editor to the host's system parameters
    /// screen, checks them when the screen validates and stores them when it saves.
    /// </summary>
    public class SystemInfoHandler
    {
        private ExtenderEvents _myEvents;
        private UserControlSettings _userControlSettings;
        private UserControlProfiles _userControlProfiles;

        public ISmartApp SmartApp { get; set; }
        public App App { get; set; }

        public SystemInfoHandler(ISmartApp smartApp, App app)
        {
            this.SmartApp = smartApp;
            this.App = app;
        }

        public void SetEventHandler(ExtenderEvents e)
        {
            _myEvents = e;
            _myEvents.OnInitialize += myEvents_OnInitialize;
            _myEvents.OnValidating += myEvents_OnValidating;
            _myEvents.OnSave += myEvents_OnSave;
        }

        private void myEvents_OnInitialize(object Sender, ExtenderEventArgs e)
        {
            // The cast expects the host to pass an ExtendedPropertyList as data; any other type
            // throws InvalidCastException here.
            var properties = (ExtendedPropertyList)e.data;

            if (properties.PropertyExists("IManagementConsole"))
            {
                var managementConsole = (IManagementConsole)properties.get_Value("IManagementConsole");

                // Only the settings panel gets SmartApp and App, because Verify and Save run on
                // it; after this point the profiles panel is only shown.
                _userControlSettings = new UserControlSettings { SmartApp = SmartApp, App = App, Text = Localization.Global.LabelSharingCostConfiguration };
                _userControlProfiles = new UserControlProfiles(SmartApp) { Text = Localization.Global.LabelDocAssistant };
                managementConsole.AddChildPanel(_userControlSettings);
                managementConsole.AddChildPanel(_userControlProfiles);
            }

            e.result.SetPropertyIgnoreCase("Success", true);
        }

        private void myEvents_OnValidating(object Sender, ExtenderEventArgs e)
        {
            e.result.SetPropertyIgnoreCase("Success", _userControlSettings?.Verify() ?? true);
        }

        private void myEvents_OnSave(object Sender, ExtenderEventArgs e)
        {
            if (_userControlSettings != null)
            {
                App.Settings = _userControlSettings.Save();
                // App.Settings takes the model from Save first, so the running plug-in and the
                // locally stored settings hold the same values.
                SmartApp.Settings.SetLocalSetttings<SettingsModel>(App.Settings);
            }

            e.result.SetPropertyIgnoreCase("Success", true);
        }
    }
}
