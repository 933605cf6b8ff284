/*
 * Lets Json.NET read and write values declared as IProviderSettings, such as the profile list of
 * ProfileContainer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartBuy.Providers;
using SmartBuy.Sage50c.Interfaces;
using System;

namespace SmartBuy.Models
{
    public class ProviderSettingsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IProviderSettings);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Every object is read as a Default provider whatever its ProviderID, and through
            // ToObject's default serializer, not the one passed in.
            return JObject.Load(reader).ToObject<Default>();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject.FromObject(value).WriteTo(writer);
        }
    }
}
