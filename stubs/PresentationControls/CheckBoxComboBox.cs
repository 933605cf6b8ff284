// Stand-in for PresentationControls' CheckBoxComboBox: a combo whose items are wrapped objects that
// can be ticked. Choosing an item in the list ticks or unticks it; the text lists the ticked ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PresentationControls
{
    public class CheckBoxProperties
    {
        public System.Drawing.Color ForeColor { get; set; } = System.Drawing.SystemColors.ControlText;
    }

    public class ObjectSelectionWrapper<T>
    {
        readonly string displayProperty;

        public ObjectSelectionWrapper(T item, string displayProperty)
        {
            Item = item;
            this.displayProperty = displayProperty;
        }

        public T Item { get; }
        public bool Selected { get; set; }
        public string Name => Convert.ToString(typeof(T).GetProperty(displayProperty)?.GetValue(Item) ?? Item);
        public string NameConcatenated => (Selected ? "[x] " : "[ ] ") + Name;
    }

    public class ListSelectionWrapper<T> : List<ObjectSelectionWrapper<T>>
    {
        public ListSelectionWrapper(IEnumerable<T> items, string displayProperty) : base(items.Select(i => new ObjectSelectionWrapper<T>(i, displayProperty))) { }

        public ObjectSelectionWrapper<T> FindObjectWithItem(T item) => this.FirstOrDefault(w => Equals(w.Item, item));
    }

    public class CheckBoxComboBoxItem
    {
        public object ComboBoxItem { get; set; }
        public bool Checked
        {
            get => (bool)(ComboBoxItem.GetType().GetProperty("Selected")?.GetValue(ComboBoxItem) ?? false);
            set => ComboBoxItem.GetType().GetProperty("Selected")?.SetValue(ComboBoxItem, value);
        }
    }

    public class CheckBoxComboBox : ComboBox
    {
        public CheckBoxComboBox() { DropDownStyle = ComboBoxStyle.DropDownList; }

        public CheckBoxProperties CheckBoxProperties { get; set; } = new CheckBoxProperties();
        public string DisplayMemberSingleItem { get; set; }

        public List<CheckBoxComboBoxItem> CheckBoxItems =>
            Items.Cast<object>().Select(item => new CheckBoxComboBoxItem { ComboBoxItem = item }).ToList();

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            if (SelectedIndex >= 0)
            {
                var item = CheckBoxItems[SelectedIndex];
                item.Checked = !item.Checked;
                RefreshItems();
            }
            base.OnSelectionChangeCommitted(e);
        }
    }
}
