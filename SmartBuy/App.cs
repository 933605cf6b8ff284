/*
 * Settings, field-mapping defaults and start-up steps for an add-in that imports purchase lines
 * into Sage 50c documents. The constructor keeps the ISmartApp and builds default values that
 * later code looks up by destination field name. The static lists map source column headers to
 * those destination names, give filter samples and give alternative names. Initialize should run
 * once after construction: it creates the RCSD document if it is missing, loads or seeds the local
 * settings, registers SharingCostsHelper, and then reads the Debug flag from the config file
 * beside the assembly.
 */
using Newtonsoft.Json.Linq;
using SmartBuy.Models;
using SmartFramework.Core.Controllers;
using SmartFramework.Core.Models;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.BaseObjects;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.Controllers.Sage;
using SmartFramework.Sage50c.Interfaces;
using S50cBO22;
using S50cSys22;
using S50cDL22;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SmartBuy.Properties;
using System.Net;
using SmartBuy.Providers;
using NLog;
using SmartBuy.Helpers;

namespace SmartBuy
{
    public class App
    {
        public const string _AppTitleIDDocAssistant = "SmartBUYDocAssistant";
        public const string _smartCashSettings = "SDCS.SETTINGS";

        public const string __Function_Finish_Document_SAGE_FUNCTION = "CASH";
        public const string _FunctionGenerateSharingCostsForMissingItems = "smartbuy.generatescmitems";
        public const string _FunctionImportDocuments = "smartbuy.importdocuments";
        /// <summary>
        /// Document code that CreateDocument looks up and creates, and that SettingsModel puts in
        /// its default TransDocuments list.
        /// </summary>
        public const string _DocumentID = "RCSD";

        /// <summary>
        /// File name only; Initialize joins it with the folder of the executing assembly to build
        /// AppNameServiceConfigNameFile.
        /// </summary>
        public const string AppNameServiceConfigName = "JaldaZo.SmartBuy.Sage50c";

        /// <summary>
        /// One entry per destination field, giving either a fixed Value or a DynamicValueProvider
        /// that receives the item ID.
        /// </summary>
        public List<MappingFieldDefaultValue> MappingFieldDefaultValues { get; set; }

        /// <summary>
        /// Starts as a new SettingsModel so that LoadSettings has a default to store when no local
        /// settings exist yet.
        /// </summary>
        public SettingsModel Settings { get; set; } = new SettingsModel();

        public static string AppNameServiceConfigNameFile { get; set; }

        public ISmartApp SmartApp { get; set; }

        public App(ISmartApp smartApp)
        {
            SmartApp = smartApp;

            // Default mapping fields
            MappingFieldDefaultValues = new List<MappingFieldDefaultValue>()
            {
                new MappingFieldDefaultValue()
                {
                    // Quantity defaults to the fixed value 1. Unit price is the item's sale price
                    // for the quick-search price line in base currency, rounded to two decimals
                    // (10.456 becomes 10.46), or 0 when no price is found. Warehouse is the
                    // quick-search default warehouse, or 0 when any link in that chain is null.
                    Destination = _Quantity,
                    Type = typeof(double),
                    Value = 1
                },
                new MappingFieldDefaultValue()
                {
                    Destination = _UnitPrice,
                    Type = typeof(double),
                    DynamicValueProvider = (itemID) =>
                        Math.Round(SmartApp.Engine.DSOCache.ItemProvider.GetItemSalePrice(
                            itemID.ToString(),
                            SmartApp.Engine.SystemSettings.QuickSearchDefaults.PriceLineID,
                            0,
                            SmartApp.Engine.SystemSettings.BaseCurrency
                        )?.UnitPrice ?? 0d, 2)
                },
                new MappingFieldDefaultValue()
                {
                    Destination = _WarehouseID,
                    Type = typeof(double),
                    DynamicValueProvider = (itemID) => SmartApp?.Engine?.SystemSettings?.QuickSearchDefaults?.WarehouseID ?? 0d
                }
            };
        }

        /// <summary>
        /// Destination field names shared by the default values, the mapping fields, the
        /// alternative names and the columns of QuerySQLDefault.
        /// </summary>
        private const string _PartyID = "PartyID";
        private const string _CustomerID = "CustomerID";
        private const string _SupplierID = "SupplierID";
        private const string _Quantity = "Quantity";
        private const string _UnitPrice = "UnitPrice";
        private const string _WarehouseID = "WarehouseID";
        private const string _ItemID = "ItemID";
        private const string _Description = "Description";
        private const string _DiscountValue = "DiscountValue";

        /// <summary>
        /// Source holds the column header text to read, and Destination holds the field that the
        /// header fills.
        /// </summary>
        public static List<MappingField> MappingFields { get; private set; } = new List<MappingField>()
        {
            new MappingField()
            {
                Source = "Entidade",
                Destination = _PartyID
            },
            new MappingField()
            {
                Source = "Referência",
                Destination = _ItemID
            },
            new MappingField()
            {
                Source = "Descrição",
                Destination = _Description
            },
            new MappingField()
            {
                Source = "Quant.",
                Destination = _Quantity
            },
            new MappingField()
            {
                Source = "Preço Unit.",
                Destination = _UnitPrice
            },
            new MappingField()
            {
                Source = "Desc.",
                Destination = _DiscountValue
            },
            new MappingField()
            {
                Source = "Arm.",
                Destination = _WarehouseID
            }
        };

        /// <summary>
        /// Sample filters with one parameter of each MappingFieldType; for List and DropDown, Value
        /// is a SQL query, not a literal. The date is taken once, when the class is first
        /// initialized.
        /// </summary>
        public static List<MappingFieldFilter> MappingFieldsFilterSample { get; private set; } = new List<MappingFieldFilter>()
        {
            new MappingFieldFilter()
            {
                Name = "@Param1",
                Type = MappingFieldType.Store,
                Value = "Text sample",
            },
            new MappingFieldFilter()
            {
                Name = "@Param2",
                Type = MappingFieldType.Date,
                Value = DateTime.Now,
            },
            new MappingFieldFilter()
            {
                Name = "@Param3",
                Type = MappingFieldType.YesNo,
                Value = true,
            },
            new MappingFieldFilter()
            {
                Name = "@Param4",
                Type = MappingFieldType.Number,
                Value = 9
            },
            new MappingFieldFilter()
            {
                Name = "@Param5",
                Type = MappingFieldType.List,
                Value = "select partyid Value, OrganizationName Text from Customer"
            },
            new MappingFieldFilter()
            {
                Name = "@Param6",
                Type = MappingFieldType.DropDown,
                Value = "select top 1 getdate()"
            },
        };

        /// <summary>
        /// Lets a source column named CustomerID or SupplierID fill PartyID.
        /// </summary>
        public static List<MappingFieldAlternativeNames> MappingFieldAlternativeNames { get; set; } = new List<MappingFieldAlternativeNames>()
            {
                new MappingFieldAlternativeNames()
                {
                    Destination = _PartyID,
                    AlternativeNames = new List<string>()
                    {
                        _CustomerID,
                        _SupplierID,
                    }
                }
            };

        /// <summary>
        /// Default source query whose column names equal the destination field names, so each
        /// column lines up with a mapping by name.
        /// </summary>
        public static string QuerySQLDefault { get; set; } = @"
            SELECT 
                PartyID,
                ItemID,
                [Description],
                Quantity,
                UnitPrice,
                DiscountValue,
                WarehouseID
            FROM BuyTransactionDetails;
        ";
        
        /// <summary>
        /// Returns true whenever it returns, because CreateDocument logs its own errors; an
        /// exception from LoadSettings would still propagate.
        /// </summary>
        public bool Initialize()
        {
            CreateDocument();

            LoadSettings();
 
            AppNameServiceConfigNameFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), AppNameServiceConfigName);

            var iniFileController = new IniFileController(AppNameServiceConfigNameFile);
            // SmartApp.Debug changes only when the Debug key parses as a boolean; a missing or
            // non-boolean value leaves it as it was.
            if (iniFileController != null && bool.TryParse(iniFileController.Read("Debug"), out bool debug))
            {
                SmartApp.Debug = debug;
            }

            return true;
        }

        /// <summary>
        /// Posts the document only when Get reports NotFound, so any other status leaves it
        /// untouched. Exceptions are logged and swallowed, so Initialize carries on.
        /// </summary>
        private void CreateDocument()
        {
            try
            {
                DocumentController documentController = new DocumentController(this.SmartApp);
                if (documentController.Get(_DocumentID).Status == HttpStatusCode.NotFound)
                {
                    // The document JSON is converted with the engine's own serializer, so its
                    // settings apply to the Document model.
                    var result = documentController.Post(JObject.Parse(Resources.documentRc).ToObject<Document>(SmartApp.Engine.Serializer));

                    if (result.Status == HttpStatusCode.OK)
                    {
                        SmartApp.Logger.Info($"Document '{_DocumentID}' created successfully.");

                    }
                    else
                    {
                        SmartApp.Logger.Error($"Document '{_DocumentID}' creation failed. Message: {result.Data}.");
                    }
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"App.CreateDocument. Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.");
            }
        }

        /// <summary>
        /// On first run it stores the default Settings; after that it replaces Settings with the
        /// stored copy.
        /// </summary>
        public void LoadSettings()
        {
            if (SmartApp.Settings.GetLocalSettings<SettingsModel>() == null)
            {
                SmartApp.Settings.SetLocalSetttings<SettingsModel>(Settings);
            }
            else
            {
                Settings = SmartApp.Settings.GetLocalSettings<SettingsModel>();
            }

            UnityController.RegisterType<SharingCostsHelper>();
        }
    }
}
