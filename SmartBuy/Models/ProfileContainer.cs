/*
 * Holds the debug flag, a timer timeout defaulting to 90 seconds and the provider settings
 * profiles.
 */
using SmartBuy.Sage50c.Interfaces;
using System.Collections.Generic;

namespace SmartBuy.Models
{
    public class ProfileContainer
    {
        public bool Debug { get; set; }

        public int TimerTimeoutSeconds { get; set; } = 90;

        public List<IProviderSettings> Profiles { get; set; } = new List<IProviderSettings>();
    }
}
