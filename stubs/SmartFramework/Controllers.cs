// Stand-in for SmartFramework's controllers: documents and purchase documents posted into the
// host stand-in, the Unity container, the config file reader.
using Newtonsoft.Json.Linq;
using S50cBO22;
using S50cSys22;
using SmartFramework.Core;
using SmartFramework.Core.Models;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Net;
using Unity;
using static S50cDL22.Database;

namespace SmartFramework.Core.Controllers
{
    /// <summary>Reads "key=value" lines of a config file; a missing file or key reads as null.</summary>
    public class IniFileController
    {
        readonly string path;

        public IniFileController(string path) { this.path = path; }

        public string Read(string key) => !File.Exists(path) ? null : File.ReadAllLines(path)
            .Select(line => line.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
            .Select(kv => kv[1].Trim()).FirstOrDefault();
    }
}

namespace SmartFramework.Sage50c.Controllers
{
    public static class UnityController
    {
        public static IUnityContainer Container { get; } = new UnityContainer();

        public static void RegisterType<T>() => Container.RegisterType<T>();
    }
}

namespace SmartFramework.Sage50c.Controllers.Sage
{
    /// <summary>The keys of a posted document.</summary>
    public class SuccessPost
    {
        public int TransactionType { get; set; }
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public double TransDocNumber { get; set; }
    }

    public class DocumentController
    {
        public DocumentController(ISmartApp smartApp) { }

        public SmartResponse Get(string transDocument)
        {
            var rows = Query("SELECT TransDocument, Description, TransDocType FROM Document WHERE TransDocument = @d", Parameter("@d", transDocument)).Rows;
            return rows.Count == 0 ? new SmartResponse { Status = HttpStatusCode.NotFound }
                : new SmartResponse { Data = new Document { TransDocument = transDocument, Description = rows[0][1] as string, TransDocType = Convert.ToInt32(rows[0][2]) } };
        }

        public SmartResponse Post(Document document)
        {
            Execute("INSERT INTO Document (TransDocument, Description, TransDocType) VALUES (@d, @desc, @type)",
                Parameter("@d", document.TransDocument), Parameter("@desc", document.Description), Parameter("@type", document.TransDocType));
            return new SmartResponse { Data = document };
        }
    }

    public class ItemTransactionController
    {
        readonly ISmartApp smartApp;

        public ItemTransactionController(ISmartApp smartApp) { this.smartApp = smartApp; }

        /// <summary>Saves the purchase document through the host; validation asks for a known document type and at least one line.</summary>
        public SmartResponse Post(JObject json, bool validateData = true, bool lastTryPost = false)
        {
            try
            {
                var transaction = json.ToObject<ItemTransaction>(smartApp.Engine.Serializer);
                if (validateData && (transaction.Details.Count == 0 || new DocumentController(smartApp).Get(transaction.TransDocument).Status != HttpStatusCode.OK))
                    return new SmartResponse { Status = HttpStatusCode.BadRequest, Data = $"Invalid document {transaction.TransDocument}: unknown type or no lines." };
                smartApp.Engine.DSOCache.ItemTransactionProvider.Save(transaction, false, false);
                return new SmartResponse { Data = new SuccessPost { TransactionType = (int)transaction.TransDocType, TransDocument = transaction.TransDocument, TransSerial = transaction.TransSerial, TransDocNumber = transaction.TransDocNumber } };
            }
            catch (Exception ex)
            {
                return new SmartResponse { Status = HttpStatusCode.InternalServerError, Data = ex.Message };
            }
        }

        public SmartResponse Delete(DocumentTypeEnum type, string transDocument, string transSerial, double transDocNumber, string reason)
        {
            foreach (var table in new[] { "BuyTransaction", "BuyTransactionDetails", "StockHistory", "BuyShareOtherCostsDetails" })
                Execute($"DELETE FROM {table} WHERE TransDocument = @d AND TransSerial = @s AND TransDocNumber = @n",
                    Parameter("@d", transDocument), Parameter("@s", transSerial), Parameter("@n", transDocNumber));
            return new SmartResponse();
        }
    }
}
