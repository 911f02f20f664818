// Stand-in for the ERP's DI API (SAPbobsCOM): master data objects over the client's tables:
// Items (OITM, warehouse info OITW, preferred vendors ITM2), Warehouses (OWHS), ItemGroups (OITB,
// warehouse info OGAR... kept in ITB1 here), ProductTrees (OITT/ITT1), ProductionOrders
// (OWOR/WOR1), MaterialRevaluation (OMRV/MRV1), JournalEntries (OJDT/JDT1), and the business partners,
// users, employees, equipment cards, batch and serial number details, activities, user defaults and distribution rules that the client's screens write (ClientMasterRecord).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbobsCOM
{
    /// <summary>Lines keyed by a header column, numbered by a line column.</summary>
    public abstract partial class KeyedLines : DiRowLines
    {
        internal override void Prepare(Dictionary<string, object> row, int n)
        {
            if (OrderColumn != KeyColumn)
            {
                row[OrderColumn] = n;
            }
        }
    }

    public partial class IItems : DiRecord
    {
        private readonly Items_WhsInfo whsInfo = new Items_WhsInfo();
        private readonly Items_PreferredVendors vendors = new Items_PreferredVendors();

        internal IItems(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OITM"; } }
        internal override string KeyColumn { get { return "ItemCode"; } }
        internal override string ObjectCode { get { return "4"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return whsInfo; yield return vendors; } }

        public bool GetByKey(string ItemCode)
        {
            return Load(ItemCode);
        }

        public string ItemCode { get { return G("ItemCode", string.Empty); } set { S("ItemCode", value); } }
        public string ItemName { get { return G("ItemName", string.Empty); } set { S("ItemName", value); } }
        public int ItemsGroupCode { get { return G("ItmsGrpCod", 0); } set { S("ItmsGrpCod", value); } }
        public string InventoryUOM { get { return G("InvntryUom", string.Empty); } set { S("InvntryUom", value); } }
        public string DefaultWarehouse { get { return G("DfltWH", string.Empty); } set { S("DfltWH", value); } }
        public BoYesNoEnum IsPhantom { get { return G("Phantom", BoYesNoEnum.tNO); } set { S("Phantom", value); } }
        public BoYesNoEnum InventoryItem { get { return G("InvntItem", BoYesNoEnum.tNO); } set { S("InvntItem", value); } }
        public BoYesNoEnum SalesItem { get { return G("SellItem", BoYesNoEnum.tNO); } set { S("SellItem", value); } }
        public BoYesNoEnum PurchaseItem { get { return G("PrchseItem", BoYesNoEnum.tNO); } set { S("PrchseItem", value); } }
        public BoYesNoEnum AssetItem { get { return G("AssetItem", BoYesNoEnum.tNO); } set { S("AssetItem", value); } }
        public BoYesNoEnum ManageBatchNumbers { get { return G("ManBtchNum", BoYesNoEnum.tNO); } set { S("ManBtchNum", value); } }
        public BoYesNoEnum ManageSerialNumbers { get { return G("ManSerNum", BoYesNoEnum.tNO); } set { S("ManSerNum", value); } }

        /// <summary>IssueMthd: B backflush, M manual.</summary>
        public BoIssueMethod IssueMethod
        {
            get { return G("IssueMthd", "B") == "M" ? BoIssueMethod.im_Manual : BoIssueMethod.im_Backflush; }
            set { S("IssueMthd", value == BoIssueMethod.im_Manual ? "M" : "B"); }
        }

        /// <summary>EvalSystem: S standard, A moving average, F FIFO, B serial/batch.</summary>
        public BoInventorySystem CostAccountingMethod
        {
            get
            {
                switch (G("EvalSystem", "A"))
                {
                    case "S": return BoInventorySystem.bis_Standard;
                    case "F": return BoInventorySystem.bis_FIFO;
                    case "B": return BoInventorySystem.bis_SNB;
                    default: return BoInventorySystem.bis_MovingAverage;
                }
            }
            set { S("EvalSystem", value == BoInventorySystem.bis_Standard ? "S" : value == BoInventorySystem.bis_FIFO ? "F" : value == BoInventorySystem.bis_SNB ? "B" : "A"); }
        }

        public Items_WhsInfo WhsInfo { get { return whsInfo; } }
        public Items_PreferredVendors PreferredVendors { get { return vendors; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            S("CreateDate", DateTime.Now.Date);
            S("UserSign", Company.UserSignature);
            // An item given no default warehouse takes the company's (OADM.DfltWhs), as the client gives it.
            if (G("DfltWH", string.Empty).Length == 0 && f.Scalar("SELECT \"DfltWhs\" FROM \"OADM\" ORDER BY \"Code\" LIMIT 1") is string whs && whs.Length > 0)
                S("DfltWH", whs);
            return G("ItemCode", string.Empty);
        }

        /// <summary>A new item joins every warehouse (OITW), as the client adds it.</summary>
        internal override void AfterAdd(NpgsqlCommandFactory f, object key)
        {
            f.Execute("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") SELECT @p0, \"WhsCode\" FROM \"OWHS\" ON CONFLICT (\"ItemCode\", \"WhsCode\") DO NOTHING", key);
        }
    }

    public partial class Items : IItems
    {
        internal Items(Company company) : base(company)
        {
        }
    }

    public partial class Items_WhsInfo : KeyedLines
    {
        internal override string Table { get { return "OITW"; } }
        internal override string KeyColumn { get { return "ItemCode"; } }
        internal override string OrderColumn { get { return "WhsCode"; } }

        /// <summary>The line's WhsCode is its own value, not a number the DI gives.</summary>
        internal override void Prepare(Dictionary<string, object> row, int n)
        {
        }

        public string WarehouseCode { get { return G("WhsCode", string.Empty); } set { S("WhsCode", value); } }
        public int DefaultBin { get { return G("DftBinAbs", 0); } set { S("DftBinAbs", value); } }
        public double InStock { get { return G("OnHand", 0d); } }
        public double Ordered { get { return G("OnOrder", 0d); } }
    }

    public partial class Items_PreferredVendors : KeyedLines
    {
        internal override string Table { get { return "ITM2"; } }
        internal override string KeyColumn { get { return "ItemCode"; } }
        internal override string OrderColumn { get { return "VendorCode"; } }

        /// <summary>The line's VendorCode is its own value, not a number the DI gives.</summary>
        internal override void Prepare(Dictionary<string, object> row, int n)
        {
        }

        public string BPCode { get { return G("VendorCode", string.Empty); } set { S("VendorCode", value); } }
    }

    public partial class Warehouses : DiRecord
    {
        internal Warehouses(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OWHS"; } }
        internal override string KeyColumn { get { return "WhsCode"; } }
        internal override string ObjectCode { get { return "64"; } }

        public bool GetByKey(string WarehouseCode)
        {
            return Load(WarehouseCode);
        }

        public string WarehouseCode { get { return G("WhsCode", string.Empty); } set { S("WhsCode", value); } }
        public string WarehouseName { get { return G("WhsName", string.Empty); } set { S("WhsName", value); } }
        public BoYesNoEnum EnableBinLocations { get { return G("BinActivat", BoYesNoEnum.tNO); } set { S("BinActivat", value); } }
        public int DefaultBin { get { return G("DftBinAbs", 0); } set { S("DftBinAbs", value); } }

        /// <summary>A new warehouse joins every item's warehouses (OITW), as the client adds it.</summary>
        internal override void AfterAdd(NpgsqlCommandFactory f, object key)
        {
            f.Execute("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") SELECT \"ItemCode\", @p0 FROM \"OITM\"", key);
        }
    }

    public partial class ItemGroups : DiRecord
    {
        private readonly ItemGroups_WarehouseInfo warehouseInfo = new ItemGroups_WarehouseInfo();

        internal ItemGroups(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OITB"; } }
        internal override string KeyColumn { get { return "ItmsGrpCod"; } }
        internal override string ObjectCode { get { return "52"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return warehouseInfo; } }

        public bool GetByKey(int Number)
        {
            return Load(Number);
        }

        public int Number { get { return G("ItmsGrpCod", 0); } }
        public string GroupName { get { return G("ItmsGrpNam", string.Empty); } set { S("ItmsGrpNam", value); } }
        public ItemGroups_WarehouseInfo WarehouseInfo { get { return warehouseInfo; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            int key = NextKey(f, HeaderTable, KeyColumn);
            S(KeyColumn, key);
            return key;
        }
    }

    /// <summary>The default bins of an item group per warehouse (OIGW).</summary>
    public partial class ItemGroups_WarehouseInfo : KeyedLines
    {
        internal override string Table { get { return "OIGW"; } }
        internal override string KeyColumn { get { return "ItmsGrpCod"; } }
        internal override string OrderColumn { get { return "WhsCode"; } }

        public string WarehouseCode { get { return G("WhsCode", string.Empty); } set { S("WhsCode", value); } }
        public int DefaultBin { get { return G("DftBinAbs", 0); } set { S("DftBinAbs", value); } }
    }

    public partial class IProductTrees : DiRecord
    {
        private readonly ProductTrees_Lines items = new ProductTrees_Lines();

        internal IProductTrees(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OITT"; } }
        internal override string KeyColumn { get { return "Code"; } }
        internal override string ObjectCode { get { return "66"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return items; } }

        public bool GetByKey(string TreeCode)
        {
            return Load(TreeCode);
        }

        public string TreeCode { get { return G("Code", string.Empty); } set { S("Code", value); } }

        /// <summary>TreeType: A assembly, S sales, P production, T template.</summary>
        public BoItemTreeTypes TreeType
        {
            get
            {
                switch (G("TreeType", "P"))
                {
                    case "A": return BoItemTreeTypes.iAssemblyTree;
                    case "S": return BoItemTreeTypes.iSalesTree;
                    case "T": return BoItemTreeTypes.iTemplateTree;
                    default: return BoItemTreeTypes.iProductionTree;
                }
            }
            set { S("TreeType", value == BoItemTreeTypes.iAssemblyTree ? "A" : value == BoItemTreeTypes.iSalesTree ? "S" : value == BoItemTreeTypes.iTemplateTree ? "T" : "P"); }
        }

        /// <summary>The ERP's column is spelt "Qauntity".</summary>
        public double Quantity { get { return G("Qauntity", 0d); } set { S("Qauntity", value); } }
        public string Warehouse { get { return G("ToWH", string.Empty); } set { S("ToWH", value); } }
        public ProductTrees_Lines Items { get { return items; } }

        internal override void Check(NpgsqlCommandFactory f)
        {
            if (f.Scalar("SELECT 1 FROM \"OITM\" WHERE \"ItemCode\" = @p0", TreeCode) == null)
            {
                throw new DiException(-5002, "Invalid item code: " + TreeCode);
            }
            foreach (var row in items.Rows)
            {
                if (f.Scalar("SELECT 1 FROM \"OITM\" WHERE \"ItemCode\" = @p0", RowValues.Get(row, "Code", string.Empty)) == null)
                {
                    throw new DiException(-5002, "Invalid item code: " + RowValues.Get(row, "Code", string.Empty));
                }
            }
        }

        internal override void AfterWrite(NpgsqlCommandFactory f, object key)
        {
            f.Execute("UPDATE \"OITM\" SET \"TreeType\" = @p1 WHERE \"ItemCode\" = @p0", key, G("TreeType", "P"));
        }
    }

    public partial class ProductTrees : IProductTrees
    {
        internal ProductTrees(Company company) : base(company)
        {
        }
    }

    public partial class ProductTrees_Lines : KeyedLines
    {
        internal override string Table { get { return "ITT1"; } }
        internal override string KeyColumn { get { return "Father"; } }
        internal override string OrderColumn { get { return "ChildNum"; } }

        internal override void Prepare(Dictionary<string, object> row, int n)
        {
            base.Prepare(row, n);
            row["VisOrder"] = n;
        }

        public string ItemCode { get { return G("Code", string.Empty); } set { S("Code", value); } }
        public double Quantity { get { return G("Quantity", 0d); } set { S("Quantity", value); } }
        public string Warehouse { get { return G("Warehouse", string.Empty); } set { S("Warehouse", value); } }

        public BoIssueMethod IssueMethod
        {
            get { return G("IssueMthd", "B") == "M" ? BoIssueMethod.im_Manual : BoIssueMethod.im_Backflush; }
            set { S("IssueMthd", value == BoIssueMethod.im_Manual ? "M" : "B"); }
        }
    }

    public partial class ProductionOrders : DiRecord
    {
        private readonly ProductionOrders_Lines lines = new ProductionOrders_Lines();

        internal ProductionOrders(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OWOR"; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string ObjectCode { get { return "202"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return lines; } }

        public bool GetByKey(int AbsoluteEntry)
        {
            return Load(AbsoluteEntry);
        }

        public int Series { get { return G("Series", 0); } set { S("Series", value); } }
        public string ItemNo { get { return G("ItemCode", string.Empty); } set { S("ItemCode", value); } }
        public double PlannedQuantity { get { return G("PlannedQty", 0d); } set { S("PlannedQty", value); } }
        public string Warehouse { get { return G("Warehouse", string.Empty); } set { S("Warehouse", value); } }
        public DateTime DueDate { get { return G("DueDate", new DateTime(1899, 12, 30)); } set { S("DueDate", value); } }
        public DateTime PostingDate { get { return G("PostDate", new DateTime(1899, 12, 30)); } set { S("PostDate", value); } }
        public string Remarks { get { return G("Comments", string.Empty); } set { S("Comments", value); } }
        public ProductionOrders_Lines Lines { get { return lines; } }

        /// <summary>Type: S standard, P special, D disassembly.</summary>
        public BoProductionOrderTypeEnum ProductionOrderType
        {
            get { string t = G("Type", "S"); return t == "P" ? BoProductionOrderTypeEnum.bopotSpecial : t == "D" ? BoProductionOrderTypeEnum.bopotDisassembly : BoProductionOrderTypeEnum.bopotStandard; }
            set { S("Type", value == BoProductionOrderTypeEnum.bopotSpecial ? "P" : value == BoProductionOrderTypeEnum.bopotDisassembly ? "D" : "S"); }
        }

        /// <summary>Status: P planned, R released, L closed, C canceled.</summary>
        public BoProductionOrderStatusEnum ProductionOrderStatus
        {
            get { string s = G("Status", "P"); return s == "R" ? BoProductionOrderStatusEnum.boposReleased : s == "L" ? BoProductionOrderStatusEnum.boposClosed : s == "C" ? BoProductionOrderStatusEnum.boposCancelled : BoProductionOrderStatusEnum.boposPlanned; }
            set { S("Status", value == BoProductionOrderStatusEnum.boposReleased ? "R" : value == BoProductionOrderStatusEnum.boposClosed ? "L" : value == BoProductionOrderStatusEnum.boposCancelled ? "C" : "P"); }
        }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            if (f.Scalar("SELECT 1 FROM \"OITM\" WHERE \"ItemCode\" = @p0", ItemNo) == null)
            {
                throw new DiException(-5002, "Invalid item code: " + ItemNo);
            }
            int entry = NextKey(f, HeaderTable, "DocEntry");
            S("DocEntry", entry);
            if (G("DocNum", 0) <= 0)
            {
                S("DocNum", DocumentTables.NextDocNum(f, HeaderTable, "202", G("Series", 0)));
            }
            if (!Row.ContainsKey("Type")) S("Type", "S");
            if (!Row.ContainsKey("Status")) S("Status", "P");
            if (!Row.ContainsKey("PostDate")) S("PostDate", DateTime.Now.Date);
            S("UserSign", Company.UserSignature);
            S("ObjType", "202");
            // A standard order without lines takes its components from the item's bill of materials.
            if (!lines.Rows.Any() && G("Type", "S") == "S")
            {
                foreach (var c in Sql.Rows(f, "SELECT * FROM \"ITT1\" WHERE \"Father\" = @p0 ORDER BY \"ChildNum\"", ItemNo))
                {
                    double baseQty = Convert.ToDouble(c["Quantity"] ?? 0d);
                    lines.Add();
                    lines.ItemNo = Convert.ToString(c["Code"]);
                    lines.BaseQuantity = baseQty;
                    lines.PlannedQuantity = baseQty * PlannedQuantity;
                    lines.Warehouse = Convert.ToString(c["Warehouse"]);
                }
            }
            return entry;
        }
    }

    public partial class ProductionOrders_Lines : KeyedLines
    {
        internal override string Table { get { return "WOR1"; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string OrderColumn { get { return "LineNum"; } }

        internal override void Prepare(Dictionary<string, object> row, int n)
        {
            base.Prepare(row, n);
            row["VisOrder"] = n;
        }

        public string ItemNo { get { return G("ItemCode", string.Empty); } set { S("ItemCode", value); } }
        public double BaseQuantity { get { return G("BaseQty", 0d); } set { S("BaseQty", value); } }
        public double PlannedQuantity { get { return G("PlannedQty", 0d); } set { S("PlannedQty", value); } }
        public string Warehouse { get { return G("wareHouse", string.Empty); } set { S("wareHouse", value); } }

        public BoIssueMethod ProductionOrderIssueType
        {
            get { return G("IssueType", "B") == "M" ? BoIssueMethod.im_Manual : BoIssueMethod.im_Backflush; }
            set { S("IssueType", value == BoIssueMethod.im_Manual ? "M" : "B"); }
        }
    }

    public partial class MaterialRevaluation : DiRecord
    {
        internal MaterialRevaluation(Company company) : base(company)
        {
        }

        /// <summary>
        /// This stub declares no line collection for the revaluation and keeps only its OMRV header
        /// row, unlike the DI API's MaterialRevaluation, whose Lines collection holds the items to
        /// revalue.
        /// </summary>
        internal override string HeaderTable { get { return "OMRV"; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string ObjectCode { get { return "162"; } }

        public bool GetByKey(int DocEntry)
        {
            return Load(DocEntry);
        }

        public int DocEntry { get { return G("DocEntry", 0); } }
        public DateTime DocDate { get { return G("DocDate", new DateTime(1899, 12, 30)); } set { S("DocDate", value); } }
        public string Comments { get { return G("Comments", string.Empty); } set { S("Comments", value); } }
    }

    public partial class JournalEntries : DiRecord
    {
        private readonly JournalEntries_Lines lines = new JournalEntries_Lines();

        internal JournalEntries(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OJDT"; } }
        internal override string KeyColumn { get { return "TransId"; } }
        internal override string ObjectCode { get { return "30"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return lines; } }

        public bool GetByKey(int JdtNum)
        {
            return Load(JdtNum);
        }

        public int Number { get { return G("Number", 0); } }
        public int Series { get { return G("Series", 0); } set { S("Series", value); } }
        public DateTime ReferenceDate { get { return G("RefDate", new DateTime(1899, 12, 30)); } set { S("RefDate", value); } }
        public DateTime DueDate { get { return G("DueDate", new DateTime(1899, 12, 30)); } set { S("DueDate", value); } }
        public DateTime TaxDate { get { return G("TaxDate", new DateTime(1899, 12, 30)); } set { S("TaxDate", value); } }
        public string Memo { get { return G("Memo", string.Empty); } set { S("Memo", value); } }
        public string Reference { get { return G("Ref1", string.Empty); } set { S("Ref1", value); } }
        public string ProjectCode { get { return G("Project", string.Empty); } set { S("Project", value); } }
        public JournalEntries_Lines Lines { get { return lines; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            int id = NextKey(f, HeaderTable, "TransId");
            S("TransId", id);
            S("Number", NextKey(f, HeaderTable, "Number"));
            if (!Row.ContainsKey("RefDate")) S("RefDate", DateTime.Now.Date);
            if (!Row.ContainsKey("DueDate")) S("DueDate", G("RefDate", DateTime.Now.Date));
            if (!Row.ContainsKey("TaxDate")) S("TaxDate", G("RefDate", DateTime.Now.Date));
            S("TransType", "30");
            S("ObjType", "30");
            S("UserSign", Company.UserSignature);
            S("CreateDate", DateTime.Now.Date);
            return id;
        }

        /// <summary>Accounts must exist and debit and credit must balance.</summary>
        internal override void Check(NpgsqlCommandFactory f)
        {
            decimal debit = 0, credit = 0;
            int n = 0;
            foreach (var row in lines.Rows)
            {
                string account = RowValues.Get(row, "Account", string.Empty);
                if (f.Scalar("SELECT 1 FROM \"OACT\" WHERE \"AcctCode\" = @p0", account) == null)
                {
                    throw new DiException(-5002, "Invalid account code: " + account);
                }
                if (!row.ContainsKey("ShortName")) row["ShortName"] = account;
                debit += Convert.ToDecimal(RowValues.Get(row, "Debit", 0d));
                credit += Convert.ToDecimal(RowValues.Get(row, "Credit", 0d));
                n++;
            }
            if (n < 2)
            {
                throw new DiException(-5002, "A journal entry needs at least two lines");
            }
            if (Math.Round(debit - credit, 6) != 0)
            {
                throw new DiException(-5002, "Unbalanced transaction: debit " + debit.ToString(CultureInfo.InvariantCulture) + ", credit " + credit.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    public partial class JournalEntries_Lines : KeyedLines
    {
        internal override string Table { get { return "JDT1"; } }
        internal override string KeyColumn { get { return "TransId"; } }
        internal override string OrderColumn { get { return "Line_ID"; } }

        public string AccountCode { get { return G("Account", string.Empty); } set { S("Account", value); } }
        public string ShortName { get { return G("ShortName", string.Empty); } set { S("ShortName", value); } }
        public double Debit { get { return G("Debit", 0d); } set { S("Debit", value); } }
        public double Credit { get { return G("Credit", 0d); } set { S("Credit", value); } }
        public string ProjectCode { get { return G("Project", string.Empty); } set { S("Project", value); } }
        public DateTime DueDate { get { return G("DueDate", new DateTime(1899, 12, 30)); } set { S("DueDate", value); } }
    }
}

namespace SAPbobsCOM
{
    /// <summary>Business partners (OCRD), users (OUSR), employees (OHEM), equipment cards (OINS) and the batch and serial
    /// number details and distribution rules (OBTN, OSRN, OOCR: objects the DI API reaches through services only), activities
    /// (OCLG) and user defaults (OUDG, which the DI API does not reach) as the client's screens write them: the header row; a number key is the next one.</summary>
    public partial class ClientMasterRecord : DiRecord
    {
        internal const BoObjectTypes BatchNumberDetails = (BoObjectTypes)10000044;
        internal const BoObjectTypes SerialNumberDetails = (BoObjectTypes)10000045;
        internal const BoObjectTypes Activities = (BoObjectTypes)33;
        internal const BoObjectTypes UserDefaults = (BoObjectTypes)93;
        internal const BoObjectTypes DistributionRules = (BoObjectTypes)62;
        private readonly BoObjectTypes type;

        internal ClientMasterRecord(Company company, BoObjectTypes type) : base(company)
        {
            this.type = type;
        }

        internal override string HeaderTable
        {
            get
            {
                return type == BoObjectTypes.oBusinessPartners ? "OCRD" : type == BoObjectTypes.oUsers ? "OUSR" : type == BoObjectTypes.oEmployeesInfo ? "OHEM"
                    : type == BatchNumberDetails ? "OBTN" : type == SerialNumberDetails ? "OSRN" : type == Activities ? "OCLG" : type == UserDefaults ? "OUDG" : type == DistributionRules ? "OOCR" : "OINS";
            }
        }

        internal override string KeyColumn
        {
            get
            {
                return type == BoObjectTypes.oBusinessPartners ? "CardCode" : type == BoObjectTypes.oUsers ? "USERID" : type == BoObjectTypes.oEmployeesInfo ? "empID"
                    : type == BatchNumberDetails || type == SerialNumberDetails ? "AbsEntry" : type == Activities ? "ClgCode" : type == UserDefaults ? "Code" : type == DistributionRules ? "OcrCode" : "insID";
            }
        }

        internal override string ObjectCode { get { return ((int)type).ToString(CultureInfo.InvariantCulture); } }

        public bool GetByKey(object Key)
        {
            return Load(Key);
        }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            if (type != BoObjectTypes.oBusinessPartners && type != UserDefaults && type != DistributionRules)
            {
                S(KeyColumn, NextKey(f, HeaderTable, KeyColumn));
            }
            return G<object>(KeyColumn, null);
        }
    }
}
