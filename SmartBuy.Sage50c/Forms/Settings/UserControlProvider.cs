using SmartBuy.Sage50c.Interfaces;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.Settings
{
    /// <summary>
    /// Base of a provider's profile editor: loads a stored profile, validates and returns it.
    /// </summary>
    public class UserControlProvider : UserControl, IProviderSettingsUserControl
    {
        public virtual void LoadSettings(string settings) { }

        public virtual bool ValidateSettings() => true;

        public virtual object GetSettings() => null;

        public virtual void LoadControl() { }

        public object SaveSettings() => GetSettings();
    }
}
