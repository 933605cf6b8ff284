/*
 * Lets a settings control load from a string, validate its input and return its settings as an
 * object.
 */
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Interfaces
{

    public interface IProviderSettingsUserControl
    {

        void LoadSettings(string settings);

        bool ValidateSettings();

        object SaveSettings();
    }
}
