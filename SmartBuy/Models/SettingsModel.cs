using Newtonsoft.Json;
using SmartBuy.Sage50c.Interfaces;
using System.Collections.Generic;

namespace SmartBuy.Models
{
    public class SettingsModel
    {
        public string TransSerial { get; set; }

        /// <summary>
        /// Reads the old single-document setting during deserialization; it is write-only, so it is
        /// never written back.
        /// </summary>
        [JsonProperty(PropertyName = "TransDocument")]
        private string LegacyTransDocument
        {
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Only old files hold this key, and they hold no document list, so the old
                    // value replaces the default list.
                    TransDocuments = new List<string> { value };
                }
            }
        }

        public bool ShowSharingCostWindow { get; set; } = true;

        /// <summary>
        /// A stored list replaces the default one when read, so "RCSD" is not added again.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<string> TransDocuments { get; set; } = new List<string>() { App._DocumentID };
    }
}
