// Stand-in for the host ERP's business objects (S50cBO22): purchase documents, their lines, cost
// links and the master records that SmartBuy reads. Plain classes that round-trip through JSON.
using Newtonsoft.Json;
using S50cSys22;
using System;
using System.Collections.Generic;

namespace S50cBO22
{
    public class ItemTransaction
    {
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public double TransDocNumber { get; set; }
        public DocumentTypeEnum TransDocType { get; set; } = DocumentTypeEnum.dcTypePurchase;
        public double PartyID { get; set; }
        public DateTime CreateDate { get; set; } = DateTime.Today;
        public DateTime SystemEntryDate { get; set; } = DateTime.Now;
        public string ContractReferenceNumber { get; set; }
        public bool TransactionTaxIncluded { get; set; }
        public long? Salesman { get; set; }
        public int? PaymentID { get; set; }
        public double TotalAmount { get; set; }
        public double TotalGrossAmount { get; set; }
        public double TotalFreightAmount { get; set; }
        public double TotalFreightAmountWithTax { get; set; }
        public double TotalNetAmount { get; set; }
        public double TotalOtherCostAmount { get; set; }
        public double TotalTransactionAmount { get; set; }
        public double TotalAdjustmentAmount { get; set; }
        public ItemTransactionDetailList Details { get; set; } = new ItemTransactionDetailListClass();
        public LedgerAccountList LedgerAccount { get; set; } = new LedgerAccountListClass();
        public SimpleDocumentList BuyShareOtherCostList { get; set; }

        public ItemTransaction Clone() => JsonConvert.DeserializeObject<ItemTransaction>(JsonConvert.SerializeObject(this));
    }

    public class ItemTransactionDetail
    {
        public int LineItemID { get; set; }
        public int LineItemSubID { get; set; }
        public string ItemID { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
        public double UnitPrice { get; set; }
        public double DiscountValue { get; set; }
        public int WarehouseID { get; set; }
        public short TaxableGroupID { get; set; }
        public double TotalAmount { get; set; }
        public double TotalTaxIncludedAmount { get; set; }
        public DateTime CreateDate { get; set; } = DateTime.Today;
    }

    public class ItemTransactionDetailClass : ItemTransactionDetail { }
    public class ItemTransactionDetailList : List<ItemTransactionDetail> { }
    public class ItemTransactionDetailListClass : ItemTransactionDetailList { }
    public class LedgerAccountList : List<object> { }
    public class LedgerAccountListClass : LedgerAccountList { }

    /// <summary>A source document whose lines carry part of a cost document (BuyShareOtherCostList).</summary>
    public class SimpleDocument
    {
        public string TransDocument { get; set; }
        public string TransSerial { get; set; }
        public double TransDocNumber { get; set; }
        public double TotalTransactionAmount { get; set; }
        public SimpleItemDetailList Details { get; set; } = new SimpleItemDetailList();
    }

    public class SimpleDocumentClass : SimpleDocument { }
    public class SimpleDocumentList : List<SimpleDocument> { }
    public class SimpleDocumentListClass : SimpleDocumentList { }

    public class SimpleItemDetailList : List<SimpleItemDetail>
    {
        public void Add(SimpleItemDetail detail, bool replace)
        {
            if (replace) RemoveAll(d => d.ItemSearchKey == detail.ItemSearchKey);
            Add(detail);
        }
    }

    public class SimpleItemDetail
    {
        public string DestinationTransDocument { get; set; }
        public string DestinationTransSerial { get; set; }
        public double DestinationTransDocNumber { get; set; }
        public long DestinationLineItemID { get; set; }
        public string ItemID { get; set; }
        public double UnitPrice { get; set; }
        public double Quantity { get; set; }
        public string ItemSearchKey { get; set; }
        public ItemColor Color { get; set; } = new ItemColor();
        public ItemSize Size { get; set; } = new ItemSize();
    }

    public class SimpleItemDetailClass : SimpleItemDetail { }
    public class ItemColor { public int ColorID { get; set; } }
    public class ItemSize { public int SizeID { get; set; } }

    public class Item
    {
        public string ItemID { get; set; }
        public string Description { get; set; }
    }

    public class Supplier
    {
        public double SupplierID { get; set; }
        public string OrganizationName { get; set; }
        public string CurrencyID { get; set; }
    }

    public class Currency
    {
        public string CurrencyID { get; set; }
        public string Symbol { get; set; }
        public double SaleExchange { get; set; }
    }

    public class TaxableGroup { public int TaxableGroupID { get; set; } }

    public class ItemSalePrice { public double UnitPrice { get; set; } }
}
