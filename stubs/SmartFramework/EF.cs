// Stand-in for SmartFramework.Sage50c.EF: a small change-tracking context over MySqlConnector.
// One set a table; rows are read once per context (a removed row is still read until
// SaveChanges, as Entity Framework's queries still find it); Add, Remove and SaveChanges write
// INSERT/UPDATE/DELETE by key with parameters. Entities carry only the columns the code touches.
using MySqlConnector;
using SmartFramework.Sage50c.Extensions.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace SmartFramework.Sage50c.Extensions.Collections
{
    public class TableSet<T> : IEnumerable<T> where T : class, new()
    {
        /// <summary>
        /// Only writable properties of primitive, string, decimal or DateTime type, nullable or
        /// not, become columns, so navigation properties such as UX_SD_Buy_SharingCost_Type are
        /// never read or written in this stub, whereas Entity Framework can load a mapped
        /// navigation property, for example with Include.
        /// </summary>
        static readonly PropertyInfo[] Columns = typeof(T).GetProperties().Where(p => p.CanWrite && IsScalar(p.PropertyType)).ToArray();
        static readonly PropertyInfo[] KeyColumns = Columns.Where(p => p.IsDefined(typeof(KeyAttribute))).ToArray();
        static readonly PropertyInfo Identity = KeyColumns.FirstOrDefault(p => p.IsDefined(typeof(DatabaseGeneratedAttribute)));
        static readonly string Table = typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name;

        readonly string connectionString;
        Dictionary<T, object[]> loaded;
        readonly List<T> added = new List<T>();
        readonly List<T> removed = new List<T>();

        public TableSet(string connectionString) { this.connectionString = connectionString; }

        static bool IsScalar(Type type) => (Nullable.GetUnderlyingType(type) ?? type) is var t && (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime));

        static object[] Values(T row) => Columns.Select(c => c.GetValue(row)).ToArray();

        Dictionary<T, object[]> Loaded()
        {
            // The table is read once per set and then kept, so rows written by others after the
            // first read are not seen here, whereas Entity Framework runs a new query each time a
            // set is enumerated.
            if (loaded != null) return loaded;
            loaded = new Dictionary<T, object[]>();
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                var sql = $"SELECT {string.Join(", ", Columns.Select(c => c.Name))} FROM {Table}";
                using (var reader = new MySqlCommand(sql, connection).ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new T();
                        for (int i = 0; i < Columns.Length; i++)
                            if (!reader.IsDBNull(i))
                                Columns[i].SetValue(row, Convert.ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(Columns[i].PropertyType) ?? Columns[i].PropertyType));
                        loaded.Add(row, Values(row));
                    }
            }
            return loaded;
        }

        /// <summary>
        /// Rows passed to Add are enumerated here before SaveChanges, whereas a query on an Entity
        /// Framework DbSet returns only rows in the database and leaves unsaved added entities to
        /// Local.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => Loaded().Keys.Concat(added).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public T Add(T row) { added.Add(row); return row; }

        public T Remove(T row)
        {
            if (!added.Remove(row) && !removed.Contains(row)) removed.Add(row);
            return row;
        }

        internal int Save(MySqlConnection connection)
        {
            int count = 0;
            // A type without a Key property is matched here on all of its columns, whereas Entity
            // Framework refuses to track or save an entity type that has no key.
            var keys = KeyColumns.Length > 0 ? KeyColumns : Columns;
            var where = string.Join(" AND ", keys.Select(k => $"{k.Name} <=> @k{Array.IndexOf(Columns, k)}"));
            MySqlCommand command(string sql, object[] original, T row)
            {
                var cmd = new MySqlCommand(sql, connection);
                for (int i = 0; i < Columns.Length; i++)
                {
                    if (row != null) cmd.Parameters.AddWithValue("@v" + i, Columns[i].GetValue(row) ?? DBNull.Value);
                    if (original != null) cmd.Parameters.AddWithValue("@k" + i, original[i] ?? DBNull.Value);
                }
                return cmd;
            }
            foreach (var row in removed.Where(r => loaded != null && loaded.ContainsKey(r)).ToList())
            {
                count += command($"DELETE FROM {Table} WHERE {where}", loaded[row], null).ExecuteNonQuery();
                loaded.Remove(row);
            }
            removed.Clear();
            foreach (var pair in (loaded ?? new Dictionary<T, object[]>()).ToList())
            {
                var now = Values(pair.Key);
                if (now.SequenceEqual(pair.Value)) continue;
                // Every column except the identity is written once any value has changed, whereas
                // Entity Framework's UPDATE sets only the properties it finds modified.
                var set = string.Join(", ", Columns.Where(c => c != Identity).Select(c => $"{c.Name} = @v{Array.IndexOf(Columns, c)}"));
                count += command($"UPDATE {Table} SET {set} WHERE {where}", pair.Value, pair.Key).ExecuteNonQuery();
                loaded[pair.Key] = now;
            }
            foreach (var row in added)
            {
                var columns = Columns.Where(c => c != Identity).ToList();
                var cmd = command($"INSERT INTO {Table} ({string.Join(", ", columns.Select(c => c.Name))}) VALUES ({string.Join(", ", columns.Select(c => "@v" + Array.IndexOf(Columns, c)))})", null, row);
                count += cmd.ExecuteNonQuery();
                if (Identity != null) Identity.SetValue(row, Convert.ChangeType(cmd.LastInsertedId, Identity.PropertyType));
                Loaded()[row] = Values(row);
            }
            added.Clear();
            return count;
        }
    }
}

namespace SmartFramework.Sage50c.EF
{
    public class DatabaseConnection : IDisposable
    {
        readonly string connectionString;
        readonly Dictionary<Type, object> sets = new Dictionary<Type, object>();

        public DatabaseConnection(string connectionString) { this.connectionString = connectionString; }

        TableSet<T> Set<T>() where T : class, new()
        {
            if (!sets.TryGetValue(typeof(T), out var set)) sets[typeof(T)] = set = new TableSet<T>(connectionString);
            return (TableSet<T>)set;
        }

        public TableSet<UX_SD_Buy_SharingCost_Type> UX_SD_Buy_SharingCost_Type => Set<UX_SD_Buy_SharingCost_Type>();
        public TableSet<UX_SD_Buy_SharingCost_Item> UX_SD_Buy_SharingCost_Item => Set<UX_SD_Buy_SharingCost_Item>();
        public TableSet<UX_SD_Buy_SharingCost_BuyTransaction> UX_SD_Buy_SharingCost_BuyTransaction => Set<UX_SD_Buy_SharingCost_BuyTransaction>();
        public TableSet<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line> UX_SD_Buy_SharingCost_BuyTransaction_Info_Line => Set<UX_SD_Buy_SharingCost_BuyTransaction_Info_Line>();
        public TableSet<UX_SD_Buy_SharingCost_BuyTransaction_Info_Total> UX_SD_Buy_SharingCost_BuyTransaction_Info_Total => Set<UX_SD_Buy_SharingCost_BuyTransaction_Info_Total>();
        public TableSet<UX_SD_Buy_SharingCost_BuyTransaction_Info_Type> UX_SD_Buy_SharingCost_BuyTransaction_Info_Type => Set<UX_SD_Buy_SharingCost_BuyTransaction_Info_Type>();
        public TableSet<BuyTransaction> BuyTransactions => Set<BuyTransaction>();
        public TableSet<BuyTransactionDetail> BuyTransactionDetails => Set<BuyTransactionDetail>();
        public TableSet<StockHistory> StockHistories => Set<StockHistory>();
        public TableSet<ItemName> ItemNames => Set<ItemName>();
        public TableSet<Supplier> Suppliers => Set<Supplier>();
        public TableSet<Item> Items => Set<Item>();

        public int SaveChanges()
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // All sets run their statements on one connection with no transaction, so a
                // failure leaves the earlier statements applied, whereas Entity Framework's
                // SaveChanges wraps its statements in a transaction by default.
                return sets.Values.Sum(set => (int)set.GetType().GetMethod("Save", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(set, new object[] { connection }));
            }
        }

        public void Dispose() { }
    }

    public class UX_SD_Buy_SharingCost_Type
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int id { get; set; }
        public string desig { get; set; }
        public string ItemID { get; set; }
        public bool active { get; set; }
    }

    public class UX_SD_Buy_SharingCost_Item
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int id { get; set; }
        public string ItemID { get; set; }
        public double SupplierID { get; set; }
        public int SharingCostTypeID { get; set; }
        public string SharingCostTypeIDItemID { get; set; }
        public decimal? SharingCostValue { get; set; }
        public decimal? SharingCostPercentage { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public UX_SD_Buy_SharingCost_Type UX_SD_Buy_SharingCost_Type { get; set; }
    }

    public class UX_SD_Buy_SharingCost_BuyTransaction
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int id { get; set; }
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public long TransDocNumber { get; set; }
        public string ItemID { get; set; }
        public long LineItemID { get; set; }
        public int LineItemSubID { get; set; }
        public int SharingCostTypeID { get; set; }
        public string SharingCostTypeIDItemID { get; set; }
        public decimal? SharingCostValue { get; set; }
        public decimal? SharingCostPercentage { get; set; }
        public decimal? SharingCostFinal { get; set; }
        public string TransDocumentSharingCost { get; set; }
        public string TransSerialSharingCost { get; set; }
        public long? TransDocNumberSharingCost { get; set; }
        public UX_SD_Buy_SharingCost_Type UX_SD_Buy_SharingCost_Type { get; set; }
    }

    public class UX_SD_Buy_SharingCost_BuyTransaction_Info_Line
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int id { get; set; }
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public long TransDocNumber { get; set; }
        public string ItemID { get; set; }
        public string Memo { get; set; }
    }

    public class UX_SD_Buy_SharingCost_BuyTransaction_Info_Total
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int id { get; set; }
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public long TransDocNumber { get; set; }
        public string Memo { get; set; }
        public string Observations { get; set; }
    }

    public class UX_SD_Buy_SharingCost_BuyTransaction_Info_Type
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int id { get; set; }
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public long TransDocNumber { get; set; }
        public int SharingCostTypeID { get; set; }
        public string Memo { get; set; }
    }

    public class UX_SD_SyncLogs { }

    public class BuyTransaction
    {
        [Key] public string TransDocument { get; set; }
        [Key] public string TransSerial { get; set; }
        [Key] public double TransDocNumber { get; set; }
        public bool TransactionTaxIncluded { get; set; }
        public double TotalOtherCostAmount { get; set; }
    }

    [Table("BuyTransactionDetails")]
    public class BuyTransactionDetail
    {
        [Key] public string TransDocument { get; set; }
        [Key] public string TransSerial { get; set; }
        [Key] public double TransDocNumber { get; set; }
        [Key] public int LineItemID { get; set; }
        public string ItemID { get; set; }
        public double UnitPrice { get; set; }
        public double TaxIncludedPrice { get; set; }
        public double DiscountPercent { get; set; }
        public double TotalAmount { get; set; }
        public double TotalNetAmount { get; set; }
        public double TotalTaxIncludedAmount { get; set; }
    }

    public class StockHistory
    {
        [Key] public string TransDocument { get; set; }
        [Key] public string TransSerial { get; set; }
        [Key] public double TransDocNumber { get; set; }
        [Key] public int LineItemID { get; set; }
        public int LineItemSubID { get; set; }
        public string ItemID { get; set; }
        public double Quantity { get; set; }
        public double TotalOtherCostsAmount { get; set; }
    }

    [Table("ItemNames")]
    public class ItemName
    {
        [Key] public string ItemID { get; set; }
        [Key] public string LanguageID { get; set; }
        public string Description { get; set; }
    }

    public class Supplier
    {
        [Key] public long SupplierID { get; set; }
        public string OrganizationName { get; set; }
    }

    public class Item
    {
        [Key] public string ItemID { get; set; }
    }
}
