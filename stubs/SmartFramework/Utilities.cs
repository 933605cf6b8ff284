// Stand-in for SmartFramework.Sage50c.Utilities and the framework's small helpers: the query
// parameter prompt, system variables, documents, extensions, and the framework's own texts.
using S50cDL22;
using SmartFramework.Core.Models;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SmartFramework.Sage50c.Utilities
{
    public class SQLUtility
    {
        readonly ISmartApp smartApp;

        public SQLUtility(ISmartApp smartApp) { this.smartApp = smartApp; }

        /// <summary>The database server's current date and time.</summary>
        public DateTime GetCurrentDate() => Convert.ToDateTime(smartApp.DTO.GetDataTable("SELECT getdate()", 15).Rows[0][0]);

        /// <summary>Runs the option query of each List and DropDown filter; its rows become the filter's options.</summary>
        public void ResolveQueryMappingFieldsFilter(List<MappingFieldFilter> filters)
        {
            foreach (var filter in filters ?? new List<MappingFieldFilter>())
                if ((filter.Type == MappingFieldType.List || filter.Type == MappingFieldType.DropDown) && filter.Value is string query)
                    filter.Value = Database.Query(query);
        }

        /// <summary>Asks the user for each @ parameter of the query, one field by its filter's type, and
        /// writes the answers into the query. A query without parameters asks nothing; Cancel gives false.</summary>
        public static (bool, string) ResolveSqlVariablesFromUserInput(string sql, bool applyTop1, List<MappingFieldFilter> filters)
        {
            var names = Regex.Matches(sql, @"(?<!@)@\w+").Cast<Match>().Select(m => m.Value).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (names.Count == 0) return (true, sql);
            using (var form = new Form { Text = "Parâmetros", Width = 420, Height = 90 + 30 * names.Count, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
            {
                var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
                var inputs = new Dictionary<string, Func<string>>();
                foreach (var name in names)
                {
                    var filter = filters?.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) ?? new MappingFieldFilter { Name = name };
                    table.Controls.Add(new Label { Text = name, AutoSize = true });
                    var (control, read) = Input(filter);
                    control.Width = 250;
                    table.Controls.Add(control);
                    inputs[name] = read;
                }
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(table);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() != DialogResult.OK) return (false, null);
                foreach (var name in names.OrderByDescending(n => n.Length))
                    sql = Regex.Replace(sql, Regex.Escape(name) + @"\b", inputs[name]().Replace("$", "$$"), RegexOptions.IgnoreCase);
                return (true, sql);
            }
        }

        static (Control, Func<string>) Input(MappingFieldFilter filter)
        {
            string text(string value) => "'" + value.Replace("'", "''") + "'";
            switch (filter.Type)
            {
                case MappingFieldType.Date:
                    var date = new DateTimePicker { Value = filter.Value is DateTime d ? d : DateTime.Today, Format = DateTimePickerFormat.Short };
                    return (date, () => text(date.Value.ToString("yyyy-MM-dd")));
                case MappingFieldType.YesNo:
                    var check = new CheckBox { Checked = filter.Value is bool b && b };
                    return (check, () => check.Checked ? "1" : "0");
                case MappingFieldType.Number:
                    var number = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue, Minimum = decimal.MinValue, Value = Convert.ToDecimal(filter.Value ?? 0) };
                    return (number, () => number.Value.ToString(CultureInfo.InvariantCulture));
                case MappingFieldType.List:
                case MappingFieldType.DropDown:
                    var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DataSource = filter.Value as DataTable };
                    if (filter.Value is DataTable options) { combo.ValueMember = options.Columns[0].ColumnName; combo.DisplayMember = options.Columns[options.Columns.Count > 1 ? 1 : 0].ColumnName; }
                    return (combo, () => text(Convert.ToString(combo.SelectedValue, CultureInfo.InvariantCulture)));
                default:
                    var box = new TextBox { Text = Convert.ToString(filter.Value) };
                    return (box, () => text(box.Text));
            }
        }
    }

    public static class EventsProperties
    {
        /// <summary>Replaces markers such as %%WarehouseID%% with the host's system settings of that name.</summary>
        public static string ResolveSystemVariables(ISmartApp smartApp, string sql, string marker)
        {
            var settings = smartApp.Engine.SystemSettings;
            foreach (var group in new object[] { settings.QuickSearchDefaults, settings.WorkstationInfo, settings.StartUpInfo })
                foreach (var property in group.GetType().GetProperties())
                    sql = sql.Replace(marker + property.Name + marker, Convert.ToString(property.GetValue(group), CultureInfo.InvariantCulture));
            return sql;
        }
    }
}

namespace SmartFramework.Sage50c.Helpers
{
    public class DocumentHelper
    {
        public DocumentHelper(ISmartApp smartApp) { }

        /// <summary>The host's documents of the given types, as value (document) and text (description).</summary>
        public List<ComboboxItem> GetListOfDocuments(List<long> documentTypes, int transactionNatureID) =>
            Database.Query("SELECT TransDocument, Description, TransDocType FROM Document ORDER BY TransDocument").Rows.Cast<DataRow>()
                .Where(r => documentTypes.Contains(Convert.ToInt64(r["TransDocType"])))
                .Select(r => new ComboboxItem { Value = r["TransDocument"].ToString(), Text = $"{r["TransDocument"]} - {r["Description"]}" }).ToList();
    }
}

namespace SmartFramework.Sage50c.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>Sets the named property, whatever the case of the name.</summary>
        public static void SetPropertyIgnoreCase(this object target, string name, object value) =>
            target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.SetValue(target, value);
    }
}

namespace SmartFramework.Sage50c.Controllers
{
    /// <summary>The framework's own function keys of the front office; SmartBuy adds none.</summary>
    public class FuncPOS
    {
        readonly ISmartApp smartApp;

        public FuncPOS(ISmartApp smartApp) { this.smartApp = smartApp; }

        public void OnFuncPOS(string functionID) => smartApp.Logger.Debug($"FuncPOS: {functionID}");
    }
}

namespace SmartFramework.Sage50c.Handlers
{
    /// <summary>The framework's base of entity handlers; SmartBuy keeps a slot for one and sets none.</summary>
    public class SageHandler { }
}

namespace SmartFramework.Core.Interfaces
{
    /// <summary>A settings control: Verify checks it, Save returns what it holds.</summary>
    public interface IUC<T>
    {
        T Save();
        bool Verify();
    }
}

namespace SmartFramework.Core.Localization
{
    public static class Global
    {
        public static string ErrorGeneric => "Ocorreu um erro.";
    }
}

// Namespaces that SmartBuy imports without taking a member from them.
namespace SmartFramework.Core.Helpers { internal static class Namespace { } }
namespace SmartFramework.Core.Exceptions { internal static class Namespace { } }
namespace SmartFramework.Core.Enums.DocumentsNavigation { internal static class Namespace { } }
namespace SmartFramework.Core.Utilities.DataGridViewUtilities { internal static class Namespace { } }
namespace SmartFramework.Sage50c.Interfaces.UserControls { internal static class Namespace { } }
namespace SmartFramework.Sage50c.Models { internal static class Namespace { } }
