-- Stand-in for the host ERP's company database: only the tables and columns that SmartBuy reads.
CREATE FUNCTION getdate() RETURNS datetime RETURN now();
CREATE TABLE Document (TransDocument varchar(10) PRIMARY KEY, Description varchar(100), TransDocType int, Definition longtext);
CREATE TABLE BuyTransaction (TransDocument varchar(10), TransSerial varchar(10), TransDocNumber double, TransDocType int,
  PartyID double, CreateDate datetime, SystemEntryDate datetime, ContractReferenceNumber varchar(100), TransactionTaxIncluded bit,
  TotalAmount double, TotalTransactionAmount double, TotalOtherCostAmount double, TotalFreightAmount double,
  PRIMARY KEY (TransDocument, TransSerial, TransDocNumber));
CREATE TABLE BuyTransactionDetails (TransDocument varchar(10), TransSerial varchar(10), TransDocNumber double, LineItemID int,
  LineItemSubID int, PartyID double, ItemID varchar(50), Description varchar(255), Quantity double, UnitPrice double,
  DiscountValue double, DiscountPercent double, TaxIncludedPrice double, WarehouseID int, TaxableGroupID int, TotalAmount double,
  TotalNetAmount double, TotalTaxIncludedAmount double, CreateDate datetime,
  PRIMARY KEY (TransDocument, TransSerial, TransDocNumber, LineItemID));
CREATE TABLE StockHistory (TransDocument varchar(10), TransSerial varchar(10), TransDocNumber double, LineItemID int, LineItemSubID int,
  ItemID varchar(50), Quantity double, UnitPrice double, TotalOtherCostsAmount double,
  PRIMARY KEY (TransDocument, TransSerial, TransDocNumber, LineItemID));
CREATE TABLE BuyShareOtherCostsDetails (TransDocument varchar(10), TransSerial varchar(10), TransDocNumber double,
  ShareTransDocument varchar(10), ShareTransSerial varchar(10), ShareTransDocNumber double, ShareLineItemID int,
  ItemID varchar(50), UnitPrice double, Quantity double);
CREATE TABLE Item (ItemID varchar(50) PRIMARY KEY, Description varchar(255), SalePrice double, ItemType int DEFAULT 1);
CREATE TABLE ItemNames (ItemID varchar(50), LanguageID varchar(10), Description varchar(255), PRIMARY KEY (ItemID, LanguageID));
CREATE TABLE Currency (CurrencyID varchar(3) PRIMARY KEY, Symbol varchar(5), SaleExchange double);
CREATE TABLE Supplier (SupplierID double PRIMARY KEY, OrganizationName varchar(100), CurrencyID varchar(3));
CREATE TABLE Customer (PartyID double PRIMARY KEY, OrganizationName varchar(100));
CREATE TABLE TaxableGroup (TaxableGroupID int PRIMARY KEY, Description varchar(100));
INSERT INTO Currency VALUES ('EUR', '€', 1), ('USD', '$', 1.1);
INSERT INTO TaxableGroup VALUES (4, 'Isento');
CREATE TABLE DocumentType (DocumentTypeID bigint PRIMARY KEY, Description varchar(100));
CREATE TABLE DocumentSerial (TransSerial varchar(10) PRIMARY KEY, Description varchar(100));
CREATE TABLE Salesman (SalesmanID bigint PRIMARY KEY, Name varchar(100));
CREATE TABLE Payment (PaymentID int PRIMARY KEY, Description varchar(100));
INSERT INTO DocumentType VALUES (0, 'Compras'), (1, 'Vendas'), (2, 'Encomendas a fornecedor');
INSERT INTO Document VALUES ('FC', 'Fatura de compra', 0, NULL), ('ECF', 'Encomenda a fornecedor', 2, NULL);
INSERT INTO DocumentSerial VALUES ('1', 'Série 1'), ('2', 'Série 2');
INSERT INTO Salesman VALUES (1, 'Vendedor 1');
INSERT INTO Payment VALUES (1, 'Numerário'), (2, 'Transferência');
