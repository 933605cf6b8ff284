// Stand-in for the host ERP's data cache (DSOCache): providers that read and write the stand-in tables.
using S50cBO22;
using S50cSys22;
using System;
using System.Data;
using System.Linq;
using static S50cDL22.Database;

namespace S50cDL22
{
    public class DSOCache
    {
        public ItemTransactionProvider ItemTransactionProvider { get; } = new ItemTransactionProvider();
        public TaxesProvider TaxesProvider { get; } = new TaxesProvider();
        public ItemProvider ItemProvider { get; } = new ItemProvider();
        public CurrencyProvider CurrencyProvider { get; } = new CurrencyProvider();
        public SupplierProvider SupplierProvider { get; } = new SupplierProvider();
    }

    public class ItemTransactionProvider
    {
        const string Key = "TransDocument = @d AND TransSerial = @s AND TransDocNumber = @n";

        public ItemTransaction GetItemTransaction(DocumentTypeEnum type, string transSerial, string transDocument, double transDocNumber, bool forUpdate = false)
        {
            var header = Query("SELECT * FROM BuyTransaction WHERE " + Key, Keys(transDocument, transSerial, transDocNumber));
            if (header.Rows.Count == 0) return null;
            var h = header.Rows[0];
            var transaction = new ItemTransaction
            {
                TransDocument = transDocument, TransSerial = transSerial, TransDocNumber = transDocNumber, TransDocType = type,
                PartyID = Value<double>(h["PartyID"]), CreateDate = Value<DateTime>(h["CreateDate"]),
                SystemEntryDate = Value<DateTime>(h["SystemEntryDate"]), ContractReferenceNumber = h["ContractReferenceNumber"] as string,
                TransactionTaxIncluded = Value<bool>(h["TransactionTaxIncluded"]), TotalAmount = Value<double>(h["TotalAmount"]),
                TotalTransactionAmount = Value<double>(h["TotalTransactionAmount"]), TotalOtherCostAmount = Value<double>(h["TotalOtherCostAmount"]),
                TotalFreightAmount = Value<double>(h["TotalFreightAmount"])
            };
            foreach (DataRow r in Query("SELECT * FROM BuyTransactionDetails WHERE " + Key + " ORDER BY LineItemID", Keys(transDocument, transSerial, transDocNumber)).Rows)
                transaction.Details.Add(new ItemTransactionDetailClass
                {
                    LineItemID = Value<int>(r["LineItemID"]), LineItemSubID = Value<int>(r["LineItemSubID"]), ItemID = r["ItemID"] as string,
                    Description = r["Description"] as string, Quantity = Value<double>(r["Quantity"]), UnitPrice = Value<double>(r["UnitPrice"]),
                    DiscountValue = Value<double>(r["DiscountValue"]), WarehouseID = Value<int>(r["WarehouseID"]), TaxableGroupID = Value<short>(r["TaxableGroupID"]),
                    TotalAmount = Value<double>(r["TotalAmount"]), TotalTaxIncludedAmount = Value<double>(r["TotalTaxIncludedAmount"]), CreateDate = Value<DateTime>(r["CreateDate"])
                });
            return transaction;
        }

        /// <summary>Numbers a new document, computes plain line totals and writes header, lines, stock history and cost links.</summary>
        public void Save(ItemTransaction t, bool validate, bool print)
        {
            if (t.TransDocNumber == 0)
                t.TransDocNumber = Value<double>(Query("SELECT MAX(TransDocNumber) FROM BuyTransaction WHERE TransDocument = @d AND TransSerial = @s", Keys(t.TransDocument, t.TransSerial, 0)).Rows[0][0]) + 1;
            var lines = t.Details.ToList();
            for (int i = 0; i < lines.Count; i++)
            {
                var d = lines[i];
                d.LineItemID = i + 1;
                d.TotalAmount = Math.Round(d.Quantity * d.UnitPrice - d.DiscountValue, 2);
                if (d.TotalTaxIncludedAmount < d.TotalAmount) d.TotalTaxIncludedAmount = d.TotalAmount;
            }
            t.TotalAmount = t.TotalNetAmount = t.TotalGrossAmount = lines.Sum(d => d.TotalAmount);
            t.TotalTransactionAmount = t.TotalAmount + t.TotalFreightAmount;

            Execute("DELETE FROM BuyTransaction WHERE " + Key, Keys(t.TransDocument, t.TransSerial, t.TransDocNumber));
            Execute("INSERT INTO BuyTransaction VALUES (@d, @s, @n, @type, @party, @create, @entry, @contract, @tax, @total, @transTotal, @other, @freight)",
                Keys(t.TransDocument, t.TransSerial, t.TransDocNumber, Parameter("@type", (int)t.TransDocType), Parameter("@party", t.PartyID),
                     Parameter("@create", t.CreateDate), Parameter("@entry", t.SystemEntryDate), Parameter("@contract", t.ContractReferenceNumber),
                     Parameter("@tax", t.TransactionTaxIncluded), Parameter("@total", t.TotalAmount), Parameter("@transTotal", t.TotalTransactionAmount),
                     Parameter("@other", t.TotalOtherCostAmount), Parameter("@freight", t.TotalFreightAmount)));
            Execute("DELETE FROM BuyTransactionDetails WHERE " + Key, Keys(t.TransDocument, t.TransSerial, t.TransDocNumber));
            Execute("DELETE FROM StockHistory WHERE " + Key + " AND LineItemID > @count", Keys(t.TransDocument, t.TransSerial, t.TransDocNumber, Parameter("@count", lines.Count)));
            foreach (var d in lines)
            {
                var line = Keys(t.TransDocument, t.TransSerial, t.TransDocNumber, Parameter("@line", d.LineItemID), Parameter("@sub", d.LineItemSubID),
                    Parameter("@party", t.PartyID), Parameter("@item", d.ItemID), Parameter("@desc", d.Description), Parameter("@qty", d.Quantity),
                    Parameter("@price", d.UnitPrice), Parameter("@disc", d.DiscountValue), Parameter("@wh", d.WarehouseID), Parameter("@tg", d.TaxableGroupID),
                    Parameter("@total", d.TotalAmount), Parameter("@totalTax", d.TotalTaxIncludedAmount), Parameter("@create", d.CreateDate));
                Execute("INSERT INTO BuyTransactionDetails VALUES (@d, @s, @n, @line, @sub, @party, @item, @desc, @qty, @price, @disc, 0, @price, @wh, @tg, @total, @total, @totalTax, @create)", line);
                Execute("INSERT INTO StockHistory VALUES (@d, @s, @n, @line, @sub, @item, @qty, @price, 0) ON DUPLICATE KEY UPDATE ItemID = @item, Quantity = @qty, UnitPrice = @price",
                    Keys(t.TransDocument, t.TransSerial, t.TransDocNumber, Parameter("@line", d.LineItemID), Parameter("@sub", d.LineItemSubID), Parameter("@item", d.ItemID), Parameter("@qty", d.Quantity), Parameter("@price", d.UnitPrice)));
            }
            if (t.BuyShareOtherCostList == null) return;
            Execute("DELETE FROM BuyShareOtherCostsDetails WHERE " + Key, Keys(t.TransDocument, t.TransSerial, t.TransDocNumber));
            foreach (var source in t.BuyShareOtherCostList)
                foreach (var link in source.Details)
                    Execute("INSERT INTO BuyShareOtherCostsDetails VALUES (@d, @s, @n, @sd, @ss, @sn, @line, @item, @price, @qty)",
                        Keys(t.TransDocument, t.TransSerial, t.TransDocNumber, Parameter("@sd", link.DestinationTransDocument), Parameter("@ss", link.DestinationTransSerial),
                             Parameter("@sn", link.DestinationTransDocNumber), Parameter("@line", link.DestinationLineItemID), Parameter("@item", link.ItemID),
                             Parameter("@price", link.UnitPrice), Parameter("@qty", link.Quantity)));
        }

        public DateTime GetTransactionLastCreateDate(DocumentTypeEnum type, int transSerial) =>
            Value<DateTime?>(Query("SELECT MAX(CreateDate) FROM BuyTransaction").Rows[0][0]) ?? DateTime.Today;

        public DateTime GetLastSystemEntryDate() => DateTime.Now;

        static IDataParameter[] Keys(string document, string serial, double number, params IDataParameter[] more) =>
            new[] { Parameter("@d", document), Parameter("@s", serial), Parameter("@n", number) }.Concat(more).ToArray();

        internal static T Value<T>(object value) => value == null || value is DBNull ? default : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
    }

    public class TaxesProvider
    {
        public TaxableGroup GetTaxableGroup(int taxableGroupID) =>
            Query("SELECT TaxableGroupID FROM TaxableGroup WHERE TaxableGroupID = @id", Parameter("@id", taxableGroupID)).Rows.Count > 0 ? new TaxableGroup { TaxableGroupID = taxableGroupID } : null;
    }

    public class ItemProvider
    {
        public ItemSalePrice GetItemSalePrice(string itemID, int priceLineID, int unitOfSale, Currency currency)
        {
            var rows = Query("SELECT SalePrice FROM Item WHERE ItemID = @id", Parameter("@id", itemID)).Rows;
            return new ItemSalePrice { UnitPrice = rows.Count > 0 ? ItemTransactionProvider.Value<double>(rows[0][0]) / (currency?.SaleExchange > 0 ? currency.SaleExchange : 1) : 0 };
        }
    }

    public class CurrencyProvider
    {
        public Currency GetCurrency(string currencyID, string unused = "")
        {
            var rows = Query("SELECT * FROM Currency WHERE CurrencyID = @id", Parameter("@id", currencyID)).Rows;
            return rows.Count == 0 ? null : new Currency { CurrencyID = currencyID, Symbol = rows[0]["Symbol"] as string, SaleExchange = ItemTransactionProvider.Value<double>(rows[0]["SaleExchange"]) };
        }
    }

    public class SupplierProvider
    {
        public Supplier GetSupplier(int supplierID, bool forUpdate)
        {
            var rows = Query("SELECT * FROM Supplier WHERE SupplierID = @id", Parameter("@id", supplierID)).Rows;
            return rows.Count == 0 ? null : new Supplier { SupplierID = supplierID, OrganizationName = rows[0]["OrganizationName"] as string, CurrencyID = rows[0]["CurrencyID"] as string };
        }
    }
}
