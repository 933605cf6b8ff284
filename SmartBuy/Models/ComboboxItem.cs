/*
 * Extends the framework combobox item with one extra integer property.
 */
namespace SmartBuy.Models
{
    public class ComboboxItem : SmartFramework.Core.Models.ComboboxItem
    {
        public int MyProperty { get; set; }
    }
}
