/*
 * Edits the stored import profiles. Picking a name in cbProfile looks that name up in the stored
 * container and loads the profile, as JSON, into its provider's editor; when no profile has that
 * name, an empty Default editor is loaded. Picking another provider reloads an empty editor for
 * it. SaveProfile validates the editor, removes any stored profile of the same name, adds the new
 * one, writes the container back to the local settings and reselects it.
 */
using Newtonsoft.Json;
using SmartBuy.Helpers;
using SmartBuy.Models;
using SmartBuy.Providers;
using SmartBuy.Sage50c.Components;
using SmartBuy.Sage50c.Enums;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.Settings
{
    /// <summary>
    /// Editor of the import profiles: choose a stored profile or "[Novo Perfil]", its provider, edit
    /// it in the provider's control and save it into the profile container, replacing by name.
    /// </summary>
    public class UserControlProfiles : UserControl
    {
        private ComboBoxPerfil cbProfile;
        private ComboBox cbProvider;
        private Panel pProvider;
        private Button btnSave;

        public ISmartApp SmartApp { get; }
        public UserControlProvider ProviderControl { get; private set; }

        public UserControlProfiles(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
            InitializeComponent();
            // Each Provider value is shown by the text of its Description attribute; First throws
            // if a value has none.
            cbProvider.DataSource = Enum.GetValues(typeof(Enums.Enums.Provider)).Cast<Enums.Enums.Provider>()
                .Select(provider => new { Value = provider, Text = typeof(Enums.Enums.Provider).GetField(provider.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().First().Description })
                .ToList();
            cbProvider.DisplayMember = "Text";
            cbProvider.ValueMember = "Value";
            cbProfile.RefreshProfiles();
            cbProfile.SelectedIndex = 0;
        }

        private void cbProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            var profile = new ExtensibilityHelper(SmartApp).ReadProfilesDataBase().Profiles.FirstOrDefault(fod => fod.ProfileName == cbProfile.Text);
            // Setting SelectedValue from code does not raise SelectionChangeCommitted, which fires
            // only on a user's choice, so cbProvider's handler does not wipe the settings loaded
            // next.
            cbProvider.SelectedValue = profile?.ProviderID ?? Enums.Enums.Provider.Default;
            ShowProvider(profile == null ? null : JsonConvert.SerializeObject(profile));
        }

        private void cbProvider_SelectionChangeCommitted(object sender, EventArgs e) => ShowProvider(null);

        private void ShowProvider(string settings)
        {
            pProvider.Controls.Clear();
            // Only the Default provider has an editor; for any other provider ProviderControl
            // stays null and SaveProfile returns false.
            ProviderControl = (Enums.Enums.Provider)cbProvider.SelectedValue == Enums.Enums.Provider.Default ? new DefaultUC(SmartApp) { Dock = DockStyle.Fill } : null;
            if (ProviderControl == null) return;

            // The editor is prepared with LoadControl before LoadSettings receives the profile
            // JSON, or null for a new profile.
            ProviderControl.LoadControl();
            ProviderControl.LoadSettings(settings);
            pProvider.Controls.Add(ProviderControl);
        }

        /// <summary>
        /// Validates the profile, then adds it to the stored container or replaces the one of the same name.
        /// </summary>
        public bool SaveProfile()
        {
            if (ProviderControl == null || !ProviderControl.ValidateSettings()) return false;

            // SaveSettings must return a Default, or the cast throws.
            var profile = (Default)ProviderControl.SaveSettings();
            profile.ProviderID = (Enums.Enums.Provider)cbProvider.SelectedValue;
            var container = new ExtensibilityHelper(SmartApp).ReadProfilesDataBase();
            // Removing by name before adding makes saving replace any profile of that name instead
            // of adding a duplicate.
            container.Profiles.RemoveAll(fe => fe.ProfileName == profile.ProfileName);
            container.Profiles.Add(profile);
            SmartApp.Settings.SetLocalSetttings(App._AppTitleIDDocAssistant, container, new ProviderSettingsConverter());

            cbProfile.RefreshProfiles();
            // Reselects the saved profile by name in the refreshed list.
            cbProfile.SelectedItem = profile.ProfileName;
            return true;
        }

        private void InitializeComponent()
        {
            this.cbProfile = new ComboBoxPerfil();
            this.cbProvider = new ComboBox();
            this.pProvider = new Panel();
            this.btnSave = new Button();
            var pTop = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            this.SuspendLayout();
            this.cbProfile.Name = "cbProfile";
            this.cbProfile.Width = 250;
            this.cbProfile.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbProfile.SelectedIndexChanged += new EventHandler(this.cbProfile_SelectedIndexChanged);
            this.cbProvider.Name = "cbProvider";
            this.cbProvider.Width = 200;
            this.cbProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbProvider.SelectionChangeCommitted += new EventHandler(this.cbProvider_SelectionChangeCommitted);
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "Gravar";
            this.btnSave.Click += (sender, e) => SaveProfile();
            this.pProvider.Dock = DockStyle.Fill;
            this.pProvider.Name = "pProvider";
            pTop.Controls.AddRange(new Control[] { this.cbProfile, this.cbProvider, this.btnSave });
            this.Controls.Add(this.pProvider);
            this.Controls.Add(pTop);
            this.Name = "UserControlProfiles";
            this.Size = new System.Drawing.Size(930, 700);
            this.ResumeLayout(false);
        }
    }
}
