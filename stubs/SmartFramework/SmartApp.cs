// Stand-in for the maker's SmartFramework application object (SmartFramework.Sage50c.SmartApp):
// host objects, logger, local settings as JSON files, raw SQL and the licence check.
using Newtonsoft.Json;
using NLog;
using NLog.Targets;
using S50cCore22;
using S50cData22;
using S50cDL22;
using S50cSys22;
using S50cUtil22;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SmartFramework.Core
{
    public static class AppHelpers
    {
        /// <summary>The application object of the running plug-in, set by SmartApp.Init.</summary>
        public static ISmartApp SmartApp { get; set; }
    }
}

namespace SmartFramework.Sage50c.Interfaces
{
    public interface ISmartApp
    {
        string _appName { get; }
        string _connectionString { get; }
        bool Debug { get; set; }
        bool displayErrors { get; set; }
        bool IsInitialized { get; }
        bool IsValidLicense { get; }
        List<string> DirectoriesAssemblyResolve { get; }
        Logger Logger { get; }
        SageEngine Engine { get; }
        LocalSettings Settings { get; }
        DTO DTO { get; }
        SageControllers SageControllers { get; }
        void Init(string resultDescription, string appName, string version, bool ignoreDataBase = false, bool smartSoft = false);
    }
}

namespace SmartFramework.Sage50c
{
    public class SmartApp : ISmartApp
    {
        public string _appName { get; private set; }
        public string _connectionString => Database.ConnectionString;
        public bool Debug { get; set; }
        public bool displayErrors { get; set; } = true;
        public bool IsInitialized { get; private set; }
        /// <summary>The framework's licence check. This stand-in has no licence server, so it always refuses.</summary>
        public bool IsValidLicense => false;
        public List<string> DirectoriesAssemblyResolve { get; } = new List<string> { Path.Combine("#BaseDirectoryRoot#", "SmartSoft", "Libraries") };
        public Logger Logger { get; private set; } = LogManager.CreateNullLogger();
        public SageEngine Engine { get; } = new SageEngine();
        public LocalSettings Settings { get; private set; }
        public DTO DTO { get; } = new DTO();
        public SageControllers SageControllers { get; } = new SageControllers();

        public void Init(string resultDescription, string appName, string version, bool ignoreDataBase = false, bool smartSoft = false)
        {
            _appName = appName;
            Settings = new LocalSettings(appName);
            var file = new FileTarget("file") { FileName = Path.Combine(Settings.Folder, appName + ".log"), Layout = "${longdate} ${level} ${message} ${exception}" };
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            LogManager.Configuration = config;
            Logger = LogManager.GetLogger(appName);
            Core.AppHelpers.SmartApp = this;
            IsInitialized = true;
        }
    }

    /// <summary>The host's engine as the framework hands it on, plus the JSON serializer.</summary>
    public class SageEngine
    {
        public DSOCache DSOCache { get; } = new DSOCache();
        public SystemSettings SystemSettings { get; } = new SystemSettings();
        public CoreGlobalSettings CoreGlobalSettings { get; } = new CoreGlobalSettings();
        public DataManager DataManager { get; } = new DataManager();
        public JsonSerializer Serializer { get; } = JsonSerializer.CreateDefault();

        /// <summary>Brings the host's window forward; the stand-in host has none.</summary>
        public void Show() { }

        public QuickSearch CreateQuickSearch(QuickSearchViews view, bool multiSelect) => new QuickSearch(view);
    }

    /// <summary>Local settings: one JSON file a key under the settings folder (SMARTBUY_SETTINGS_DIR).</summary>
    public class LocalSettings
    {
        public string Folder { get; }

        public LocalSettings(string appName)
        {
            Folder = Environment.GetEnvironmentVariable("SMARTBUY_SETTINGS_DIR")
                     ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
            Directory.CreateDirectory(Folder);
        }

        string FileOf(string key) => Path.Combine(Folder, key + ".json");

        public T GetLocalSettings<T>() => GetLocalSettings<T>(typeof(T).Name);

        public T GetLocalSettings<T>(string key, params JsonConverter[] converters) =>
            File.Exists(FileOf(key)) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(FileOf(key)),
                new JsonSerializerSettings { Converters = converters }) : default;

        public void SetLocalSetttings<T>(T settings) => SetLocalSetttings(typeof(T).Name, settings);

        public void SetLocalSetttings<T>(string key, T settings, params JsonConverter[] converters) =>
            File.WriteAllText(FileOf(key), JsonConvert.SerializeObject(settings, Formatting.Indented, converters));
    }

    public class DTO
    {
        public IDataParameter CreateParameter(string name, object value, DbType type)
        {
            var parameter = Database.Parameter(name, value);
            parameter.DbType = type;
            return parameter;
        }

        public DataTable GetDataTable(string sql, int timeout, params IDataParameter[] parameters) => Database.Query(sql, parameters);
    }

    public class SageControllers
    {
        public QueryController Query { get; } = new QueryController();
        public ItemController Item { get; } = new ItemController();
    }

    public class QueryController
    {
        public DataTable DynamicSqlQueryV2(string sql, int timeout = 30) => Database.Query(sql);
    }

    public class ItemController
    {
        /// <summary>The item's row as JSON, or NotFound.</summary>
        public Core.SmartResponse Get(string itemID)
        {
            var rows = Database.Query("SELECT * FROM Item WHERE ItemID = @id", Database.Parameter("@id", itemID)).Rows;
            if (rows.Count == 0) return new Core.SmartResponse { Status = System.Net.HttpStatusCode.NotFound };
            var item = new Newtonsoft.Json.Linq.JObject();
            foreach (DataColumn column in rows[0].Table.Columns)
                item[column.ColumnName] = rows[0][column] is DBNull ? null : Newtonsoft.Json.Linq.JToken.FromObject(rows[0][column]);
            return new Core.SmartResponse { Data = item };
        }
    }
}
