/*
 * Edits the sharing-cost types in a grid bound to a DataTable. LoadData fills the table from the
 * database and ends it with one empty row, and editing the last row appends another, so there is
 * always a row to type into. Save walks the row states: it inserts Added rows that have a
 * designation, updates Modified rows and removes Deleted rows by Id, all in one SaveChanges. It
 * then calls LoadData to rebuild the table from the database.
 */
using SmartBuy.Helpers;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    /// <summary>
    /// Grid of the sharing-cost types (UX_SD_Buy_SharingCost_Type): rows are added, edited and
    /// deleted in the grid, and Save writes them.
    /// </summary>
    public class UserControlSharingCostsTypes : UserControl
    {
        private DataGridView dtSharingCostsTypes;

        public ISmartApp SmartApp { get; set; }
        public string ColumnId { get; set; } = "Id";
        public string ColumnDesig { get; set; } = "Designação";
        public string ColumnItemID { get; set; } = "Artigo";
        public string ColumnActive { get; set; } = "Ativo";

        public DataTable DataTable
        {
            get => (DataTable)dtSharingCostsTypes.DataSource;
            set => dtSharingCostsTypes.DataSource = value;
        }

        public UserControlSharingCostsTypes()
        {
            InitializeComponent();
            dtSharingCostsTypes.CellValueChanged += (sender, e) =>
            {
                // When any cell of the last row changes, for example a designation typed into the
                // empty row, a new empty row is appended below it.
                if (e.RowIndex == DataTable.Rows.Count - 1) DataTable.Rows.Add();
            };
        }

        public void LoadData()
        {
            var dataTable = new DataTable
            {
                Columns =
                {
                    { ColumnId, typeof(int) },
                    { ColumnDesig, typeof(string) },
                    { ColumnItemID, typeof(string) },
                    { ColumnActive, typeof(bool) }
                }
            };
            // New rows, including the empty last row, start with ColumnActive ticked.
            dataTable.Columns[ColumnActive].DefaultValue = true;

            new ExtensibilityHelper(SmartApp).GetUXSDBuySharingCostType().ForEach(type => dataTable.Rows.Add(type.id, type.desig, type.ItemID, type.active));
            // Marks the loaded rows Unchanged, so Save sees only rows edited, added or deleted
            // after this point; the empty row added next stays Added.
            dataTable.AcceptChanges();
            // Mono's grid fails on its own new row over a bound table, so the table keeps an empty
            // last row to type into instead (see the constructor); Save skips it while it is empty.
            dataTable.Rows.Add();

            DataTable = dataTable;
            // Ids come from the database; new rows leave the Id empty.
            dtSharingCostsTypes.Columns[ColumnId].ReadOnly = true;
        }

        /// <summary>
        /// Inserts the new rows, updates the edited ones and removes the deleted ones.
        /// </summary>
        public void Save()
        {
            if (DataTable == null) return;

            using (var dbContext = new DatabaseConnection(SmartApp._connectionString))
            {
                foreach (DataRow row in DataTable.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        // Skips the trailing empty row and any new row left without a designation.
                        if (string.IsNullOrEmpty(row[ColumnDesig].ToString())) continue;
                        dbContext.UX_SD_Buy_SharingCost_Type.Add(new UX_SD_Buy_SharingCost_Type { desig = row[ColumnDesig].ToString(), ItemID = row[ColumnItemID].ToString(), active = row[ColumnActive] as bool? ?? true });
                    }
                    else if (row.RowState == DataRowState.Modified || row.RowState == DataRowState.Deleted)
                    {
                        // The Current values of a Deleted row can no longer be read, so its Id
                        // comes from the Original version.
                        int id = Convert.ToInt32(row[ColumnId, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]);
                        var type = dbContext.UX_SD_Buy_SharingCost_Type.FirstOrDefault(fod => fod.id == id);
                        // A type that is no longer in the database is skipped rather than failing
                        // the save.
                        if (type == null) continue;

                        if (row.RowState == DataRowState.Deleted)
                        {
                            dbContext.UX_SD_Buy_SharingCost_Type.Remove(type);
                        }
                        else
                        {
                            type.desig = row[ColumnDesig].ToString();
                            type.ItemID = row[ColumnItemID].ToString();
                            // An empty Active cell holds DBNull, which is not a bool, so it is
                            // stored as true.
                            type.active = row[ColumnActive] as bool? ?? true;
                        }
                    }
                }

                // All inserts, updates and removals are committed in one call; if it throws,
                // LoadData is not reached and the edits stay in the grid.
                dbContext.SaveChanges();
            }

            // Reloading discards the row states and brings back the single empty row.
            LoadData();
        }

        private void InitializeComponent()
        {
            this.dtSharingCostsTypes = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dtSharingCostsTypes)).BeginInit();
            this.SuspendLayout();
            this.dtSharingCostsTypes.AllowUserToAddRows = false;
            this.dtSharingCostsTypes.AllowUserToDeleteRows = true;
            this.dtSharingCostsTypes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dtSharingCostsTypes.Dock = DockStyle.Fill;
            this.dtSharingCostsTypes.Name = "dtSharingCostsTypes";
            this.Controls.Add(this.dtSharingCostsTypes);
            this.Name = "UserControlSharingCostsTypes";
            ((System.ComponentModel.ISupportInitialize)(this.dtSharingCostsTypes)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
