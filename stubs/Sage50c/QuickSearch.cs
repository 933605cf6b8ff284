// Stand-in for the host ERP's quick search (S50cUtil22): a plain dialog over the item table.
using S50cDL22;
using System.Collections.Generic;
using System.Windows.Forms;

namespace S50cUtil22
{
    public enum QuickSearchViews { quickSearchAllItemsView }

    public interface clsCollection
    {
        void add(object value, string key);
    }

    public class clsCollectionClass : Dictionary<string, object>, clsCollection
    {
        public void add(object value, string key) => this[key] = value;
    }

    public class QuickSearch
    {
        string selected;

        public QuickSearch(QuickSearchViews view) { }

        public clsCollection Parameters { get; set; }

        /// <summary>Shows the items; true when the user picks one with OK.</summary>
        public bool SelectValue(object owner)
        {
            using (var form = new Form { Text = "Artigos", Width = 500, Height = 400, StartPosition = FormStartPosition.CenterScreen })
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                grid.DataSource = Database.Query("SELECT ItemID, Description FROM Item ORDER BY ItemID");
                if (form.ShowDialog() != DialogResult.OK || grid.CurrentRow == null) return false;
                selected = grid.CurrentRow.Cells["ItemID"].Value?.ToString();
                return selected != null;
            }
        }

        public string ValueSelectedString() => selected;
    }
}
