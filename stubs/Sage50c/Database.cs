// Stand-in for the host ERP's data layer (S50cDL22): the company database is the MariaDB stand-in
// started by stubs/db/start.sh; the connection comes from the SMARTBUY_CONNECTION setting.
using MySqlConnector;
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace S50cDL22
{
    public static class Database
    {
        public static string ConnectionString =>
            Environment.GetEnvironmentVariable("SMARTBUY_CONNECTION")
            ?? "Server=127.0.0.1;Port=3306;Database=smartbuy;User ID=smartbuy;Password=smartbuy;SslMode=None;AllowUserVariables=true";

        /// <summary>The whole dialect bridge: T-SQL "SELECT TOP n ..." becomes "SELECT ... LIMIT n".</summary>
        public static string Dialect(string sql)
        {
            var top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (!top.Success) return sql;
            var body = (sql.Substring(0, top.Index) + "SELECT " + sql.Substring(top.Index + top.Length)).TrimEnd().TrimEnd(';');
            return body + " LIMIT " + top.Groups[1].Value;
        }

        public static DataTable Query(string sql, params IDataParameter[] parameters)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = Command(connection, sql, parameters))
            {
                var table = new DataTable();
                using (var reader = command.ExecuteReader()) table.Load(reader);
                return table;
            }
        }

        public static int Execute(string sql, params IDataParameter[] parameters)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = Command(connection, sql, parameters))
                return command.ExecuteNonQuery();
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, IDataParameter[] parameters)
        {
            connection.Open();
            var command = new MySqlCommand(Dialect(sql), connection);
            foreach (var p in parameters) command.Parameters.Add(p);
            return command;
        }

        public static IDataParameter Parameter(string name, object value) => new MySqlParameter(name, value ?? DBNull.Value);
    }

}

namespace S50cData22
{
    using S50cDL22;

    public class DataManager
    {
        public MainProvider MainProvider { get; } = new MainProvider();
    }

    public class MainProvider
    {
        public int Execute(string sql) => Database.Execute(sql);
    }
}
