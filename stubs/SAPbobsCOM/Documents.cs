// Stand-in for the ERP's DI API (SAPbobsCOM): marketing and inventory documents (Documents) and
// stock transfers (StockTransfer) over the client's document tables (OIGE/IGE1, OPDN/PDN1,
// OPCH/PCH1, OWTR/WTR1, ODRF/DRF1 ...). Add numbers the document (series in NNM1) and writes
// header and lines; GetByKey reads them; Update writes them back; Cancel/Close set the status.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SAPbobsCOM
{
    internal static class DocumentTables
    {
        internal static readonly Dictionary<BoObjectTypes, string> Header = new Dictionary<BoObjectTypes, string>
        {
            { BoObjectTypes.oInvoices, "OINV" }, { BoObjectTypes.oCreditNotes, "ORIN" }, { BoObjectTypes.oQuotations, "OQUT" },
            { BoObjectTypes.oDeliveryNotes, "ODLN" }, { BoObjectTypes.oReturns, "ORDN" }, { BoObjectTypes.oOrders, "ORDR" },
            { BoObjectTypes.oPurchaseInvoices, "OPCH" }, { BoObjectTypes.oPurchaseCreditNotes, "ORPC" },
            { BoObjectTypes.oPurchaseDeliveryNotes, "OPDN" }, { BoObjectTypes.oPurchaseReturns, "ORPD" },
            { BoObjectTypes.oPurchaseOrders, "OPOR" }, { BoObjectTypes.oPurchaseQuotations, "OPQT" },
            { BoObjectTypes.oPurchaseRequest, "OPRQ" }, { BoObjectTypes.oInventoryGenEntry, "OIGN" },
            { BoObjectTypes.oInventoryGenExit, "OIGE" }, { BoObjectTypes.oDrafts, "ODRF" }, { BoObjectTypes.oStockTransferDraft, "ODRF" },
            { BoObjectTypes.oCorrectionPurchaseInvoice, "OCPI" }, { BoObjectTypes.oCorrectionPurchaseInvoiceReversal, "OCPV" },
            { BoObjectTypes.oCorrectionInvoice, "OCSI" }, { BoObjectTypes.oCorrectionInvoiceReversal, "OCSV" },
            { BoObjectTypes.oStockTransfer, "OWTR" }, { BoObjectTypes.oInventoryTransferRequest, "OWTQ" },
        };

        internal static string Lines(string header)
        {
            return header.Substring(1) + "1";
        }

        /// <summary>The document number: the next number of the given series, else of the object's
        /// default series (ONNM), else one more than the highest.</summary>
        internal static int NextDocNum(NpgsqlCommandFactory f, string table, string objType, int series)
        {
            if (series <= 0)
            {
                series = Sql.Int(f.Scalar("SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @p0", objType));
            }
            if (series > 0)
            {
                object next = f.Scalar("UPDATE \"NNM1\" SET \"NextNumber\" = \"NextNumber\" + 1 WHERE \"Series\" = @p0 RETURNING \"NextNumber\" - 1", series);
                if (next != null)
                {
                    return Convert.ToInt32(next);
                }
            }
            return DiRecord.NextKey(f, table, "DocNum");
        }
    }

    /// <summary>A document with header and lines (Documents and StockTransfer).</summary>
    public abstract partial class DocumentBase<TLines> : DiRecord, IXmlReadable where TLines : DocumentLinesBase, new()
    {
        private readonly BoObjectTypes type;
        private readonly TLines lines = new TLines();

        internal DocumentBase(Company company, BoObjectTypes type) : base(company)
        {
            this.type = type;
            lines.SetTable(DocumentTables.Lines(DocumentTables.Header[type]));
            if (type == BoObjectTypes.oStockTransferDraft)
            {
                S("ObjType", ((int)BoObjectTypes.oStockTransfer).ToString(CultureInfo.InvariantCulture));
            }
            else if (type != BoObjectTypes.oDrafts)
            {
                S("ObjType", ((int)type).ToString(CultureInfo.InvariantCulture));
            }
        }

        internal override string HeaderTable { get { return DocumentTables.Header[type]; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return lines; } }
        internal override string ObjectCode { get { return G("ObjType", string.Empty); } }

        public TLines Lines { get { return lines; } }

        public int DocEntry { get { return G("DocEntry", 0); } }
        public int DocNum { get { return G("DocNum", 0); } set { S("DocNum", value); } }
        public int Series { get { return G("Series", 0); } set { S("Series", value); } }
        public DateTime DocDate { get { return G("DocDate", new DateTime(1899, 12, 30)); } set { S("DocDate", value); } }
        public DateTime DocDueDate { get { return G("DocDueDate", new DateTime(1899, 12, 30)); } set { S("DocDueDate", value); } }
        public DateTime TaxDate { get { return G("TaxDate", new DateTime(1899, 12, 30)); } set { S("TaxDate", value); } }
        public string CardCode { get { return G("CardCode", string.Empty); } set { S("CardCode", value); } }
        public string CardName { get { return G("CardName", string.Empty); } set { S("CardName", value); } }
        public string Comments { get { return G("Comments", string.Empty); } set { S("Comments", value); } }
        public string Requester { get { return G("Requester", string.Empty); } set { S("Requester", value); } }
        public DateTime RequriedDate { get { return G("ReqDate", new DateTime(1899, 12, 30)); } set { S("ReqDate", value); } }
        public int BPL_IDAssignedToInvoice { get { return G("BPLId", 0); } set { S("BPLId", value); } }

        /// <summary>The object type of the document (for drafts: of the document it stands for).</summary>
        public BoObjectTypes DocObjectCode
        {
            get { return (BoObjectTypes)int.Parse(G("ObjType", "0"), CultureInfo.InvariantCulture); }
            set { S("ObjType", ((int)value).ToString(CultureInfo.InvariantCulture)); }
        }

        public bool GetByKey(int DocEntry)
        {
            return Load(DocEntry);
        }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            if (!lines.Rows.Any())
            {
                throw new DiException(-5002, "The document has no lines");
            }
            if (G("ObjType", string.Empty).Length == 0 && type != BoObjectTypes.oDrafts)
            {
                S("ObjType", ((int)(type == BoObjectTypes.oStockTransferDraft ? BoObjectTypes.oStockTransfer : type)).ToString(CultureInfo.InvariantCulture));
            }
            if (G("ObjType", string.Empty).Length == 0)
            {
                throw new DiException(-5002, "The draft's document type (DocObjectCode) is missing");
            }
            int entry = NextKey(f, HeaderTable, "DocEntry");
            var now = DateTime.Now;
            S("DocEntry", entry);
            if (G("Series", 0) <= 0)
            {
                S("Series", Sql.Int(f.Scalar("SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @p0", G("ObjType", string.Empty))));
            }
            if (G("DocNum", 0) <= 0)
            {
                S("DocNum", DocumentTables.NextDocNum(f, HeaderTable, G("ObjType", string.Empty), G("Series", 0)));
            }
            if (!Row.ContainsKey("DocDate")) S("DocDate", now.Date);
            if (!Row.ContainsKey("DocDueDate")) S("DocDueDate", G("DocDate", now.Date));
            if (!Row.ContainsKey("TaxDate")) S("TaxDate", G("DocDate", now.Date));
            S("DocStatus", "O");
            S("CANCELED", "N");
            S("UserSign", Company.UserSignature);
            S("CreateDate", now.Date);
            return entry;
        }

        // Goods receipts and issues, transfers, their requests and purchase requests have no business partner.
        private static readonly BoObjectTypes[] WithoutPartner = { BoObjectTypes.oInventoryGenEntry, BoObjectTypes.oInventoryGenExit,
            BoObjectTypes.oStockTransfer, BoObjectTypes.oInventoryTransferRequest, BoObjectTypes.oPurchaseRequest };

        /// <summary>
        /// Of the checks the DI API makes when a document is added, this stub makes only these: a
        /// business partner code is present unless the type needs none, and the partner and the
        /// lines' item codes exist.
        /// </summary>
        internal override void Check(NpgsqlCommandFactory f)
        {
            string card = G("CardCode", string.Empty);
            if (card.Length == 0 && !WithoutPartner.Contains(DocObjectCode))
            {
                throw new DiException(-5002, "The business partner code (CardCode) is missing");
            }
            if (card.Length > 0)
            {
                object name = f.Scalar("SELECT COALESCE(\"CardName\", '') FROM \"OCRD\" WHERE \"CardCode\" = @p0", card);
                if (name == null)
                {
                    throw new DiException(-5002, "Invalid BP code: " + card);
                }
                if (!Row.ContainsKey("CardName")) S("CardName", name);
            }
            foreach (var row in lines.Rows)
            {
                object item;
                if (row.TryGetValue("ItemCode", out item) && item is string code && code.Length > 0
                    && f.Scalar("SELECT 1 FROM \"OITM\" WHERE \"ItemCode\" = @p0", code) == null)
                {
                    throw new DiException(-5002, "Invalid item code: " + code);
                }
            }
        }

        internal override void AfterAdd(NpgsqlCommandFactory f, object key)
        {
            Stock.Post(f, Company, HeaderTable, Row, lines);
            JournalPosting.Post(f, Company, HeaderTable, Convert.ToInt32(key, CultureInfo.InvariantCulture));
        }

        public int Cancel()
        {
            return SetStatus("\"CANCELED\" = 'Y', \"DocStatus\" = 'C'");
        }

        public int Close()
        {
            return SetStatus("\"DocStatus\" = 'C'");
        }

        private int SetStatus(string set)
        {
            return Company.Run(f =>
            {
                if (f.Execute("UPDATE " + Sql.Q(HeaderTable) + " SET " + set + " WHERE \"DocEntry\" = @p0 AND \"DocStatus\" = 'O'", DocEntry) == 0)
                {
                    throw new DiException(-5006, "The document " + DocEntry + " is not open");
                }
            });
        }

        /// <summary>The document as XML: BOM/BO with AdmInfo, the header table's row, the lines'
        /// rows and the serial (SRNT) and batch (BTNT) numbers given on the lines.</summary>
        public string GetAsXML()
        {
            var bo = new XElement("BO", new XElement("AdmInfo", new XElement("Object", G("ObjType", string.Empty))));
            bo.Add(Rows(HeaderTable, new[] { Row }));
            bo.Add(Rows(lines.Table, lines.Rows));
            var serials = new List<Dictionary<string, object>>();
            var batches = new List<Dictionary<string, object>>();
            int n = 0;
            foreach (var line in lines.Rows)
            {
                foreach (var s in Nested<SerialNumbers>(line, "SerialNumbers"))
                {
                    serials.Add(new Dictionary<string, object>
                    {
                        { "DocLineNum", n }, { "SysNumber", RowValues.Get(s, "SystemSerialNumber", 0) }, { "DistNumber", RowValues.Get(s, "InternalSerialNumber", string.Empty) },
                        { "MnfSerial", RowValues.Get(s, "ManufacturerSerialNumber", string.Empty) }, { "LotNumber", RowValues.Get(s, "BatchID", string.Empty) },
                        { "Quantity", RowValues.Get(s, "Quantity", 1d) }, { "ExpDate", RowValues.Get<object>(s, "ExpiryDate", null) },
                        { "MnfDate", RowValues.Get<object>(s, "ManufactureDate", null) }, { "InDate", RowValues.Get<object>(s, "ReceptionDate", null) },
                        { "GrntStart", RowValues.Get<object>(s, "WarrantyStart", null) }, { "GrntExp", RowValues.Get<object>(s, "WarrantyEnd", null) },
                        { "Location", RowValues.Get(s, "Location", string.Empty) }, { "Notes", RowValues.Get(s, "Notes", string.Empty) },
                    });
                }
                foreach (var b in Nested<BatchNumbers>(line, "BatchNumbers"))
                {
                    batches.Add(new Dictionary<string, object>
                    {
                        { "DocLineNum", n }, { "DistNumber", RowValues.Get(b, "BatchNumber", string.Empty) }, { "Quantity", RowValues.Get(b, "Quantity", 0d) },
                        { "MnfSerial", RowValues.Get(b, "ManufacturerSerialNumber", string.Empty) }, { "LotNumber", RowValues.Get(b, "InternalSerialNumber", string.Empty) },
                        { "ExpDate", RowValues.Get<object>(b, "ExpiryDate", null) }, { "MnfDate", RowValues.Get<object>(b, "ManufacturingDate", null) },
                        { "InDate", RowValues.Get<object>(b, "AddmisionDate", null) }, { "Location", RowValues.Get(b, "Location", string.Empty) },
                        { "Notes", RowValues.Get(b, "Notes", string.Empty) },
                    });
                }
                n++;
            }
            bo.Add(Rows("SRNT", serials));
            bo.Add(Rows("BTNT", batches));
            return new XDocument(new XElement("BOM", bo)).ToString();
        }

        private static IEnumerable<Dictionary<string, object>> Nested<T>(Dictionary<string, object> row, string name) where T : DiLines
        {
            object v;
            return row.TryGetValue("\u0001" + name, out v) && v is T t ? t.Rows : Enumerable.Empty<Dictionary<string, object>>();
        }

        private static XElement Rows(string table, IEnumerable<Dictionary<string, object>> rows)
        {
            var e = new XElement(table);
            foreach (var r in rows)
            {
                e.Add(new XElement("row", r.Where(p => !p.Key.StartsWith("\u0001")).Select(p => new XElement(XmlConvert.EncodeLocalName(p.Key), Text(p.Value)))));
            }
            return e;
        }

        private static string Text(object value)
        {
            return value is DateTime d ? d.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : Recordset.Text(value);
        }

        /// <summary>Reads the document back from XML in the form GetAsXML gives.</summary>
        public DocumentBrowser Browser
        {
            get { return new DocumentBrowser(this); }
        }

        void IXmlReadable.ReadXml(XDocument xml)
        {
            var bo = xml.Root.Name.LocalName == "BO" ? xml.Root : xml.Root.Element("BO");
            var headerCols = new TableColumns(Company, HeaderTable);
            var lineCols = new TableColumns(Company, lines.Table);
            var header = bo.Element(HeaderTable)?.Element("row");
            if (header != null)
            {
                Row = Values(header, headerCols);
            }
            var lineRows = (bo.Element(lines.Table)?.Elements("row") ?? Enumerable.Empty<XElement>()).Select(r => Values(r, lineCols)).ToList();
            // Serial and batch rows read back here take none of their dates (ExpDate, MnfDate,
            // InDate and, for serials, the warranty dates), though GetAsXML writes them; the DI
            // API restores a line's serial and batch dates from its XML.
            foreach (var s in bo.Element("SRNT")?.Elements("row") ?? Enumerable.Empty<XElement>())
            {
                var serials = NestedOf<SerialNumbers>(lineRows, s, "SerialNumbers");
                if (serials.Rows.Any()) serials.Add();
                serials.Set("SystemSerialNumber", int.Parse(Value(s, "SysNumber", "0"), CultureInfo.InvariantCulture));
                serials.Set("InternalSerialNumber", Value(s, "DistNumber", string.Empty));
                serials.Set("ManufacturerSerialNumber", Value(s, "MnfSerial", string.Empty));
                serials.Set("BatchID", Value(s, "LotNumber", string.Empty));
                serials.Set("Quantity", double.Parse(Value(s, "Quantity", "1"), CultureInfo.InvariantCulture));
                serials.Set("Location", Value(s, "Location", string.Empty));
                serials.Set("Notes", Value(s, "Notes", string.Empty));
            }
            foreach (var b in bo.Element("BTNT")?.Elements("row") ?? Enumerable.Empty<XElement>())
            {
                var batches = NestedOf<BatchNumbers>(lineRows, b, "BatchNumbers");
                if (batches.Rows.Any()) batches.Add();
                batches.Set("BatchNumber", Value(b, "DistNumber", string.Empty));
                batches.Set("Quantity", double.Parse(Value(b, "Quantity", "0"), CultureInfo.InvariantCulture));
                batches.Set("ManufacturerSerialNumber", Value(b, "MnfSerial", string.Empty));
                batches.Set("InternalSerialNumber", Value(b, "LotNumber", string.Empty));
                batches.Set("Location", Value(b, "Location", string.Empty));
                batches.Set("Notes", Value(b, "Notes", string.Empty));
            }
            lines.Load(lineRows);
        }

        private static string Value(XElement row, string name, string empty)
        {
            var e = row.Element(name);
            return e == null || e.Value.Length == 0 ? empty : e.Value;
        }

        private static T NestedOf<T>(List<Dictionary<string, object>> lineRows, XElement row, string name) where T : DiLines, new()
        {
            int n = int.Parse(Value(row, "DocLineNum", "0"), CultureInfo.InvariantCulture);
            if (n < 0 || n >= lineRows.Count)
            {
                throw new System.Runtime.InteropServices.COMException("No document line " + n + " for " + name, -5002);
            }
            object v;
            if (!lineRows[n].TryGetValue("\u0001" + name, out v))
            {
                v = new T();
                lineRows[n]["\u0001" + name] = v;
            }
            return (T)v;
        }

        private static Dictionary<string, object> Values(XElement row, TableColumns cols)
        {
            var values = NewRow();
            foreach (var e in row.Elements())
            {
                string column = cols.Exact(XmlConvert.DecodeName(e.Name.LocalName));
                if (column != null)
                {
                    values[column] = cols.ToDb(column, e.Value);
                }
            }
            return values;
        }
    }

    internal interface IXmlReadable
    {
        void ReadXml(XDocument xml);
    }

    /// <summary>Reads a document's XML (as GetAsXML gives it) from a file into the document.</summary>
    public partial class DocumentBrowser
    {
        private readonly IXmlReadable document;

        internal DocumentBrowser(IXmlReadable document)
        {
            this.document = document;
        }

        /// <summary>
        /// This stub ignores Index and reads only the root BO element, or the first BO under a BOM
        /// root; in the DI API's browser, Index picks which object in the file is read.
        /// </summary>
        public void ReadXml(string FileName, int Index)
        {
            document.ReadXml(XDocument.Load(FileName));
        }
    }

    public abstract partial class DocumentLinesBase : DiRowLines
    {
        private string table;

        internal void SetTable(string table)
        {
            this.table = table;
        }

        internal override string Table { get { return table; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string OrderColumn { get { return "LineNum"; } }

        internal override void Prepare(Dictionary<string, object> row, int n)
        {
            row["LineNum"] = n;
            row["VisOrder"] = n;
            row["LineStatus"] = row.TryGetValue("LineStatus", out var s) && s != null ? s : "O";
            // The quantity in the inventory unit: the line's quantity times the items per unit.
            double perUnit = RowValues.Get(row, "NumPerMsr", 1d);
            row["InvQty"] = RowValues.Get(row, "Quantity", 0d) * (perUnit > 0 ? perUnit : 1);
        }

        public int LineNum { get { return G("LineNum", CurrentIndex); } }
        public string ItemCode { get { return G("ItemCode", string.Empty); } set { S("ItemCode", value); } }
        public string ItemDescription { get { return G("Dscription", string.Empty); } set { S("Dscription", value); } }
        public double Quantity { get { return G("Quantity", 0d); } set { S("Quantity", value); } }
        public string WarehouseCode { get { return G("WhsCode", string.Empty); } set { S("WhsCode", value); } }
        public string FromWarehouseCode { get { return G("FromWhsCod", string.Empty); } set { S("FromWhsCod", value); } }
        /// <summary>
        /// In this stub, setting UnitPrice also sets Price to the same value, whatever
        /// DiscountPercent holds; in the DI API, Price is the price after the line's discount.
        /// </summary>
        public double UnitPrice { get { return G("PriceBefDi", 0d); } set { S("PriceBefDi", value); S("Price", value); } }
        public double Price { get { return G("Price", 0d); } set { S("Price", value); } }
        public string Currency { get { return G("Currency", string.Empty); } set { S("Currency", value); } }
        public double DiscountPercent { get { return G("DiscPrcnt", 0d); } set { S("DiscPrcnt", value); } }
        public int UoMEntry { get { return G("UomEntry", 0); } set { S("UomEntry", value); } }
        public string MeasureUnit { get { return G("unitMsr", string.Empty); } set { S("unitMsr", value); } }
        public double UnitsOfMeasurment { get { return G("NumPerMsr", 0d); } set { S("NumPerMsr", value); } }
        public BoYesNoEnum UseBaseUnits { get { return G("UseBaseUn", BoYesNoEnum.tNO); } set { S("UseBaseUn", value); } }
        public DateTime RequiredDate { get { return G("PQTReqDate", new DateTime(1899, 12, 30)); } set { S("PQTReqDate", value); } }
        public double RequiredQuantity { get { return G("PQTReqQty", 0d); } set { S("PQTReqQty", value); } }
        public DateTime ShipDate { get { return G("ShipDate", new DateTime(1899, 12, 30)); } set { S("ShipDate", value); } }
        public string LineVendor { get { return G("LineVendor", string.Empty); } set { S("LineVendor", value); } }
        public int AgreementNo { get { return G("AgrNo", 0); } set { S("AgrNo", value); } }
        public string AccountCode { get { return G("AcctCode", string.Empty); } set { S("AcctCode", value); } }
        public string ProjectCode { get { return G("Project", string.Empty); } set { S("Project", value); } }
        public int BaseType { get { return G("BaseType", -1); } set { S("BaseType", value); } }
        public int BaseEntry { get { return G("BaseEntry", 0); } set { S("BaseEntry", value); } }
        public int BaseLine { get { return G("BaseLine", 0); } set { S("BaseLine", value); } }
        public BatchNumbers BatchNumbers { get { return Nested<BatchNumbers>("BatchNumbers"); } }
        public SerialNumbers SerialNumbers { get { return Nested<SerialNumbers>("SerialNumbers"); } }
    }

    /// <summary>The batch numbers given for a document line.</summary>
    public partial class BatchNumbers : DiLines
    {
        public string BatchNumber { get { return Get("BatchNumber", string.Empty); } set { Set("BatchNumber", value); } }
        public double Quantity { get { return Get("Quantity", 0d); } set { Set("Quantity", value); } }
        public DateTime ExpiryDate { get { return Get("ExpiryDate", new DateTime(1899, 12, 30)); } set { Set("ExpiryDate", value); } }
        public DateTime ManufacturingDate { get { return Get("ManufacturingDate", new DateTime(1899, 12, 30)); } set { Set("ManufacturingDate", value); } }
        public DateTime AddmisionDate { get { return Get("AddmisionDate", new DateTime(1899, 12, 30)); } set { Set("AddmisionDate", value); } }
        public string Location { get { return Get("Location", string.Empty); } set { Set("Location", value); } }
        public string Notes { get { return Get("Notes", string.Empty); } set { Set("Notes", value); } }
        public string ManufacturerSerialNumber { get { return Get("ManufacturerSerialNumber", string.Empty); } set { Set("ManufacturerSerialNumber", value); } }
        public string InternalSerialNumber { get { return Get("InternalSerialNumber", string.Empty); } set { Set("InternalSerialNumber", value); } }
        public int BaseLineNumber { get { return Get("BaseLineNumber", 0); } set { Set("BaseLineNumber", value); } }
    }

    /// <summary>The serial numbers given for a document line.</summary>
    public partial class SerialNumbers : DiLines
    {
        public string InternalSerialNumber { get { return Get("InternalSerialNumber", string.Empty); } set { Set("InternalSerialNumber", value); } }
        public string ManufacturerSerialNumber { get { return Get("ManufacturerSerialNumber", string.Empty); } set { Set("ManufacturerSerialNumber", value); } }
        public int SystemSerialNumber { get { return Get("SystemSerialNumber", 0); } set { Set("SystemSerialNumber", value); } }
        public string BatchID { get { return Get("BatchID", string.Empty); } set { Set("BatchID", value); } }
        public double Quantity { get { return Get("Quantity", 0d); } set { Set("Quantity", value); } }
        public DateTime ExpiryDate { get { return Get("ExpiryDate", new DateTime(1899, 12, 30)); } set { Set("ExpiryDate", value); } }
        public DateTime ManufactureDate { get { return Get("ManufactureDate", new DateTime(1899, 12, 30)); } set { Set("ManufactureDate", value); } }
        public DateTime ReceptionDate { get { return Get("ReceptionDate", new DateTime(1899, 12, 30)); } set { Set("ReceptionDate", value); } }
        public DateTime WarrantyStart { get { return Get("WarrantyStart", new DateTime(1899, 12, 30)); } set { Set("WarrantyStart", value); } }
        public DateTime WarrantyEnd { get { return Get("WarrantyEnd", new DateTime(1899, 12, 30)); } set { Set("WarrantyEnd", value); } }
        public string Location { get { return Get("Location", string.Empty); } set { Set("Location", value); } }
        public string Notes { get { return Get("Notes", string.Empty); } set { Set("Notes", value); } }
        public int BaseLineNumber { get { return Get("BaseLineNumber", 0); } set { Set("BaseLineNumber", value); } }
    }

    public partial class Document_Lines : DocumentLinesBase
    {
    }

    public partial class Documents : DocumentBase<Document_Lines>
    {
        internal Documents(Company company, BoObjectTypes type) : base(company, type)
        {
        }

        public double DiscountPercent { get { return G("DiscPrcnt", 0d); } set { S("DiscPrcnt", value); } }
    }

    public partial class StockTransfer_Lines : DocumentLinesBase
    {
    }

    public partial class StockTransfer : DocumentBase<StockTransfer_Lines>
    {
        internal StockTransfer(Company company, BoObjectTypes type) : base(company, type)
        {
        }

        public string FromWarehouse { get { return G("Filler", string.Empty); } set { S("Filler", value); } }
        public string ToWarehouse { get { return G("ToWhsCode", string.Empty); } set { S("ToWhsCode", value); } }
        public DateTime DueDate { get { return G("DocDueDate", new DateTime(1899, 12, 30)); } set { S("DocDueDate", value); } }
    }
}

// Stand-in for the ERP's DI API (SAPbobsCOM): the document members the pick documents' actions set (005
// Actions/PickDocumentActions.cs): the journal memo and a line's distribution rules.
namespace SAPbobsCOM
{
    public partial class Documents
    {
        public string JournalMemo { get { return G("JrnlMemo", string.Empty); } set { S("JrnlMemo", value); } }
    }

    public abstract partial class DocumentLinesBase
    {
        public string CostingCode { get { return G("OcrCode", string.Empty); } set { S("OcrCode", value); } }
        public string CostingCode2 { get { return G("OcrCode2", string.Empty); } set { S("OcrCode2", value); } }
        public string CostingCode3 { get { return G("OcrCode3", string.Empty); } set { S("OcrCode3", value); } }
        public string CostingCode4 { get { return G("OcrCode4", string.Empty); } set { S("OcrCode4", value); } }
        public string CostingCode5 { get { return G("OcrCode5", string.Empty); } set { S("OcrCode5", value); } }
    }
}
