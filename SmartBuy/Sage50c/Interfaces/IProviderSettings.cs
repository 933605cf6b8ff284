/*
 * Describes one provider profile: a read-only ID plus an editable active flag, profile name and
 * provider choice.
 */
using Newtonsoft.Json;
using SmartBuy.Sage50c.Enums;

namespace SmartBuy.Sage50c.Interfaces
{

    public interface IProviderSettings
    {

        string ID { get; }
        bool Active { get; set; }
        string ProfileName { get; set; }
        Enums.Enums.Provider ProviderID { get; set; }
    }
}
