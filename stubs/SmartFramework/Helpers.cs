// Stand-in for SmartFramework's helpers and utilities (SmartFramework.Core.Utilities,
// SmartFramework.Sage50c.Helpers), over the stand-in database.
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SmartFramework.Core.Utilities
{
    public static class CurrencyUtility
    {
        /// <summary>True when the text is an amount in the current culture.</summary>
        public static bool ValueIsValid(string text) => decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
    }
}

namespace SmartFramework.Sage50c.Helpers
{
    public class ItemHelper
    {
        readonly ISmartApp smartApp;

        public ItemHelper(ISmartApp smartApp) { this.smartApp = smartApp; }

        public List<Item> GetItems()
        {
            using (var db = new DatabaseConnection(smartApp._connectionString))
                return db.Items.ToList();
        }
    }
}
