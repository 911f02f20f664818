// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own screens that the add-on extends, as a
// registry (form type, menu entry, title, business object, layout, tables). A screen's layout is a client
// batch XML file (ClientScreens/<Layout>.xml in the program's folder) with only the items the add-on names.
// A screen opens from its menu entry (and so from ActivateMenuItem), from Application.OpenForm and from a
// link arrow to its object, with the load events as any form; its records are read and written through the
// DI stand-in's object of that type (ClientRecords). A combo of a setup table lists its records and the client's
// "Define New" entry (-9), which opens that table's setup screen.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    /// <summary>A client screen: its form type, menu entry, title, object (the DI object type too), the element
    /// that names the key in the object key, the layout file, the header table and the line tables.</summary>
    internal sealed class ClientScreen
    {
        internal string Name;
        internal string FormType;
        internal string Menu;
        internal string Title;
        internal string ObjectType;
        internal string KeyName;
        internal string Layout;
        internal string Header;
        internal string[] Lines = new string[0];
        /// <summary>Whether the screen opens in find mode (master data), else in add mode.</summary>
        internal bool OpensInFind;
        /// <summary>A button of the screen's own that runs the find, besides OK (1).</summary>
        internal string FindButton;
        /// <summary>The report a selection criteria screen's OK opens (the screen's name); a report has no menu entry of its own.</summary>
        internal string Report;
        /// <summary>Combos that list a setup table's records and the client's "Define New" entry (-9), which opens the
        /// table's setup screen: item, table, screen.</summary>
        internal readonly Dictionary<string, (string Table, string Screen)> DefineNew = new Dictionary<string, (string Table, string Screen)>();
        /// <summary>The header fields a new record shows before the add, where the add-on reads them: the key's next number,
        /// the object's default series ("Series").</summary>
        internal string[] ShownOnNew = new string[0];
    }

    internal static class ClientScreens
    {
        internal static readonly List<ClientScreen> All = new List<ClientScreen>
        {
            new ClientScreen { Name = "ItemMasterData", FormType = "150", Menu = "3073", Title = "Item Master Data", ObjectType = "4", KeyName = "ItemCode", Header = "OITM", Lines = new[] { "OITW", "ITM2" }, OpensInFind = true },
            new ClientScreen { Name = "Warehouses", FormType = "62", Menu = "11265", Title = "Warehouses - Setup", ObjectType = "64", KeyName = "WarehouseCode", Header = "OWHS" },
            new ClientScreen { Name = "EmployeeMasterData", FormType = "60100", Menu = "3590", Title = "Employee Master Data", ObjectType = "171", KeyName = "EmployeeID", Header = "OHEM", OpensInFind = true, ShownOnNew = new[] { "empID" },
                DefineNew = { ["45"] = ("OUDP", "Departments"), ["46"] = ("OUBR", "Branches") } },
            new ClientScreen { Name = "GeneralSettings", FormType = "138", Menu = "8199", Title = "General Settings" },
            new ClientScreen { Name = "ItemGroups", FormType = "63", Menu = "11264", Title = "Item Groups - Setup", ObjectType = "52", KeyName = "Number", Header = "OITB" },
            new ClientScreen { Name = "BusinessPartnerMasterData", FormType = "134", Menu = "2561", Title = "Business Partner Master Data", ObjectType = "2", KeyName = "CardCode", Header = "OCRD", OpensInFind = true },
            new ClientScreen { Name = "Users", FormType = "20700", Menu = "8451", Title = "Users - Setup", ObjectType = "12", KeyName = "InternalKey", Header = "OUSR" },
            new ClientScreen { Name = "BatchDetails", FormType = "65053", Menu = "12290", Title = "Batch Details", ObjectType = "10000044", KeyName = "DocEntry", Header = "OBTN", OpensInFind = true, FindButton = "37" },
            new ClientScreen { Name = "SerialNumberDetails", FormType = "65051", Menu = "12291", Title = "Serial Number Details", ObjectType = "10000045", KeyName = "DocEntry", Header = "OSRN", OpensInFind = true },
            new ClientScreen { Name = "EquipmentCard", FormType = "60150", Menu = "3591", Title = "Customer Equipment Card", ObjectType = "176", KeyName = "EquipmentCardNum", Header = "OINS", OpensInFind = true },
            new ClientScreen { Name = "SalesQuotation", FormType = "149", Menu = "2049", Title = "Sales Quotation", ObjectType = "23", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OQUT", Lines = new[] { "QUT1" } },
            new ClientScreen { Name = "SalesOrder", FormType = "139", Menu = "2050", Title = "Sales Order", ObjectType = "17", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "ORDR", Lines = new[] { "RDR1" } },
            new ClientScreen { Name = "Delivery", FormType = "140", Menu = "2051", Title = "Delivery", ObjectType = "15", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "ODLN", Lines = new[] { "DLN1" } },
            new ClientScreen { Name = "Return", FormType = "180", Menu = "2052", Title = "Return", ObjectType = "16", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "ORDN", Lines = new[] { "RDN1" } },
            new ClientScreen { Name = "ARInvoice", FormType = "133", Menu = "2053", Title = "A/R Invoice", ObjectType = "13", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OINV", Lines = new[] { "INV1" } },
            new ClientScreen { Name = "ARCreditMemo", FormType = "179", Menu = "2055", Title = "A/R Credit Memo", ObjectType = "14", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "ORIN", Lines = new[] { "RIN1" } },
            new ClientScreen { Name = "ARReserveInvoice", FormType = "60091", Menu = "AR_RESERVE_INVOICE", Title = "A/R Reserve Invoice", ObjectType = "13", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OINV", Lines = new[] { "INV1" } },
            new ClientScreen { Name = "PurchaseRequest", FormType = "1470000200", Menu = "PURCHASE_REQUEST", Title = "Purchase Request", ObjectType = "1470000113", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OPRQ", Lines = new[] { "PRQ1" } },
            new ClientScreen { Name = "PurchaseQuotation", FormType = "540000988", Menu = "PURCHASE_QUOTATION", Title = "Purchase Quotation", ObjectType = "540000006", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OPQT", Lines = new[] { "PQT1" } },
            new ClientScreen { Name = "PurchaseOrder", FormType = "142", Menu = "2305", Title = "Purchase Order", ObjectType = "22", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OPOR", Lines = new[] { "POR1" } },
            new ClientScreen { Name = "GoodsReceiptPo", FormType = "143", Menu = "2306", Title = "Goods Receipt PO", ObjectType = "20", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OPDN", Lines = new[] { "PDN1" } },
            new ClientScreen { Name = "GoodsReturn", FormType = "182", Menu = "2307", Title = "Goods Return", ObjectType = "21", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "ORPD", Lines = new[] { "RPD1" } },
            new ClientScreen { Name = "APInvoice", FormType = "141", Menu = "2308", Title = "A/P Invoice", ObjectType = "18", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OPCH", Lines = new[] { "PCH1" } },
            new ClientScreen { Name = "APCreditMemo", FormType = "181", Menu = "2309", Title = "A/P Credit Memo", ObjectType = "19", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "ORPC", Lines = new[] { "RPC1" } },
            new ClientScreen { Name = "APReserveInvoice", FormType = "60092", Menu = "AP_RESERVE_INVOICE", Title = "A/P Reserve Invoice", ObjectType = "18", KeyName = "DocEntry", Layout = "MarketingDocument", Header = "OPCH", Lines = new[] { "PCH1" } },
            new ClientScreen { Name = "GoodsIssue", FormType = "720", Menu = "3079", Title = "Goods Issue", ObjectType = "60", KeyName = "DocEntry", Layout = "InventoryDocument", Header = "OIGE", Lines = new[] { "IGE1" } },
            new ClientScreen { Name = "GoodsReceipt", FormType = "721", Menu = "3078", Title = "Goods Receipt", ObjectType = "59", KeyName = "DocEntry", Layout = "InventoryDocument", Header = "OIGN", Lines = new[] { "IGN1" } },
            new ClientScreen { Name = "InventoryTransfer", FormType = "940", Menu = "3080", Title = "Inventory Transfer", ObjectType = "67", KeyName = "DocEntry", Layout = "InventoryTransfer", Header = "OWTR", Lines = new[] { "WTR1" } },
            new ClientScreen { Name = "InventoryTransferRequest", FormType = "1250000940", Menu = "INVENTORY_TRANSFER_REQUEST", Title = "Inventory Transfer Request", ObjectType = "1250000001", KeyName = "DocEntry", Layout = "InventoryTransfer", Header = "OWTQ", Lines = new[] { "WTQ1" } },
            new ClientScreen { Name = "ProductionOrder", FormType = "65211", Menu = "4369", Title = "Production Order", ObjectType = "202", KeyName = "AbsoluteEntry", Header = "OWOR", Lines = new[] { "WOR1" } },
            new ClientScreen { Name = "BillOfMaterials", FormType = "672", Menu = "4353", Title = "Bill of Materials", ObjectType = "66", KeyName = "TreeCode", Header = "OITT", Lines = new[] { "ITT1" }, OpensInFind = true },
            new ClientScreen { Name = "InventoryRevaluation", FormType = "70001", Menu = "INVENTORY_REVALUATION", Title = "Inventory Revaluation", ObjectType = "162", KeyName = "DocEntry", Header = "OMRV", Lines = new[] { "MRV1" } },
            new ClientScreen { Name = "JournalEntry", FormType = "392", Menu = "1540", Title = "Journal Entry", ObjectType = "30", KeyName = "JdtNum", Header = "OJDT", Lines = new[] { "JDT1" } },
            new ClientScreen { Name = "MrpWizard", FormType = "65200", Menu = "MRP_WIZARD", Title = "MRP Wizard" },
            new ClientScreen { Name = "MrpSelectionCriteria", FormType = "65215", Menu = "MRP_SELECTION_CRITERIA", Title = "MRP Selection Criteria" },
            new ClientScreen { Name = "OrderRecommendation", FormType = "65217", Menu = "5942", Title = "Order Recommendation", Header = "ORCM" },
            new ClientScreen { Name = "IssueForProduction", FormType = "65213", Menu = "4371", Title = "Issue for Production", ObjectType = "60", KeyName = "DocEntry", Layout = "InventoryDocument", Header = "OIGE", Lines = new[] { "IGE1" } },
            new ClientScreen { Name = "ReceiptFromProduction", FormType = "65214", Menu = "4370", Title = "Receipt from Production", ObjectType = "59", KeyName = "DocEntry", Layout = "InventoryDocument", Header = "OIGN", Lines = new[] { "IGN1" } },
            new ClientScreen { Name = "BatchTransactionsSelection", FormType = "46", Menu = "BATCH_TRANSACTIONS_REPORT", Title = "Batch Number Transactions Report - Selection Criteria", Report = "BatchTransactionsReport" },
            new ClientScreen { Name = "BatchTransactionsReport", FormType = "45", Title = "Batch Number Transactions Report" },
            new ClientScreen { Name = "BatchManagement", FormType = "65271", Menu = "BATCH_MANAGEMENT", Title = "Batch Management" },
            new ClientScreen { Name = "BinLocationContentListSelection", FormType = "1470000169", Menu = "BIN_LOCATION_CONTENT_LIST", Title = "Bin Location Content List - Selection Criteria", Report = "BinLocationContentList" },
            new ClientScreen { Name = "BinLocationContentList", FormType = "1470000164", Title = "Bin Location Content List" },
            new ClientScreen { Name = "ChangeLog", FormType = "285", Menu = "4876", Title = "Change Log" },
            new ClientScreen { Name = "FormSettings", FormType = "998", Menu = "5890", Title = "Form Settings" },
            new ClientScreen { Name = "InventoryCounting", FormType = "1474000001", Menu = "INVENTORY_COUNTING", Title = "Inventory Counting", ObjectType = "1470000065", KeyName = "DocumentEntry", Header = "OINC", Lines = new[] { "INC1" } },
            new ClientScreen { Name = "InventoryPosting", FormType = "1474000006", Menu = "INVENTORY_POSTING", Title = "Inventory Posting", ObjectType = "10000071", KeyName = "DocumentEntry", Header = "OIQR", Lines = new[] { "IQR1" } },
            new ClientScreen { Name = "InventoryOpeningBalance", FormType = "1474000005", Menu = "INVENTORY_OPENING_BALANCE", Title = "Inventory Opening Balance", ObjectType = "310000001", KeyName = "DocumentEntry", Header = "OIQI", Lines = new[] { "IQI1" } },
            new ClientScreen { Name = "SalesBlanketAgreement", FormType = "1250000100", Menu = "SALES_BLANKET_AGREEMENT", Title = "Blanket Agreement", ObjectType = "1250000025", KeyName = "AgreementNo", Layout = "BlanketAgreement", Header = "OOAT", Lines = new[] { "OAT1" }, ShownOnNew = new[] { "Series" } },
            new ClientScreen { Name = "PurchaseBlanketAgreement", FormType = "1250000102", Menu = "PURCHASE_BLANKET_AGREEMENT", Title = "Blanket Agreement", ObjectType = "1250000025", KeyName = "AgreementNo", Layout = "BlanketAgreement", Header = "OOAT", Lines = new[] { "OAT1" }, ShownOnNew = new[] { "Series" } },
            new ClientScreen { Name = "CompanyDetails", FormType = "136", Menu = "COMPANY_DETAILS", Title = "Company Details" },
            new ClientScreen { Name = "Projects", FormType = "711", Menu = "PROJECTS", Title = "Projects - Setup", Header = "OPRJ" },
            new ClientScreen { Name = "Departments", FormType = "942", Menu = "DEPARTMENTS", Title = "Departments - Setup" },
            new ClientScreen { Name = "Branches", FormType = "943", Menu = "BRANCHES", Title = "Branches - Setup" },
            new ClientScreen { Name = "UserDefaults", FormType = "153", Menu = "USER_DEFAULTS", Title = "User Defaults", ObjectType = "93", KeyName = "Code", Header = "OUDG" },
            new ClientScreen { Name = "InventoryStatus", FormType = "154", Menu = "INVENTORY_STATUS", Title = "Inventory Status" },
            new ClientScreen { Name = "DocumentSettings", FormType = "228", Menu = "DOCUMENT_SETTINGS", Title = "Document Settings", Header = "OADP" },
            new ClientScreen { Name = "Activity", FormType = "651", Menu = "2563", Title = "Activity", ObjectType = "33", KeyName = "ContactCode", Header = "OCLG" },
            new ClientScreen { Name = "Forecast", FormType = "65201", Menu = "MRP_FORECASTS", Title = "Forecasts" },
            new ClientScreen { Name = "PeggingInformation", FormType = "65204", Menu = "PEGGING_INFORMATION", Title = "Pegging Information" },
            new ClientScreen { Name = "ItemAvailabilityCheck", FormType = "65050", Menu = "ITEM_AVAILABILITY_CHECK", Title = "Item Availability Check" },
            new ClientScreen { Name = "FilterTable", FormType = "60268", Menu = "4870", Title = "Filter Table" },
            new ClientScreen { Name = "DistributionRules", FormType = "811", Menu = "DISTRIBUTION_RULES", Title = "Distribution Rules", ObjectType = "62", KeyName = "FactorCode", Header = "OOCR", OpensInFind = true },
            new ClientScreen { Name = "ProcurementWizard", FormType = "540010007", Menu = "PROCUREMENT_WIZARD", Title = "Procurement Confirmation Wizard" },
        };

        /// <summary>What the client fills in a document's line as a user types it: its line number, the header's delivery date
        /// (once it has an item), and its quantity in inventory units (the layouts have no unit of measure, so one unit each).</summary>
        internal static void LineTyped(Form form, Matrix m, Column typed, int row)
        {
            if (!(Of(form) is ClientScreen s)) return;
            string Bound(string alias) => m.Columns.All.FirstOrDefault(c => c.DataBind.Alias == alias)?.UniqueID;
            if (Bound("LineNum") is string line && m.CellValue(line, row) == string.Empty) m.SetCellValue(line, row, (row - 1).ToString());
            if (Bound("ShipDate") is string ship && m.CellValue(ship, row) == string.Empty && Bound("ItemCode") is string item && m.CellValue(item, row) != string.Empty
                && form.DataSources.DBDataSources.Find(s.Header) is DBDataSource h && h.Size > 0 && h.FieldNames.Contains("DocDueDate"))
                m.SetCellValue(ship, row, h.GetValue("DocDueDate", h.Offset).Trim());
            if (typed.DataBind.Alias == "Quantity" && Bound("InvQty") is string inv) m.SetCellValue(inv, row, m.CellValue(typed.UniqueID, row));
        }

        internal static ClientScreen ByMenu(string uid) => All.FirstOrDefault(s => s.Menu != null && s.Menu == uid);

        /// <summary>The report a selection criteria screen's OK opens.</summary>
        internal static ClientScreen ReportOf(Form form) =>
            All.FirstOrDefault(r => r.Name == All.FirstOrDefault(s => s.FormType == form.TypeEx)?.Report);

        /// <summary>Batch Management: choosing an item's row (matrix 35) lists that item's batches (matrix 3).</summary>
        internal static void RowChosen(Form form, Item item, int row)
        {
            if (form.TypeEx != "65271" || item.UniqueID != "35") return;
            var conditions = new Conditions();
            var c = conditions.Add();
            c.Alias = "ItemCode";
            c.Operation = BoConditionOperation.co_EQUAL;
            c.CondVal = ((Matrix)item.Specific).CellValue("5", row);
            form.DataSources.DBDataSources.Item("OBTN").Query(conditions);
            ((Matrix)form.Items.Item("3").Specific).LoadFromDataSource();
        }

        /// <summary>The change log of the record on the screen active before it: the form data load before (a handler may
        /// stop it), the instances the object's log table holds of the record, the load after.</summary>
        private static void History(Form form, Form source)
        {
            string type = source?.BusinessObject?.Type, key = source?.BusinessObject?.Key;
            if (string.IsNullOrEmpty(type)) return;
            form.SetBusinessObject(type);
            var info = new BusinessObjectInfo { FormUID = form.UniqueID, FormTypeEx = form.TypeEx, EventType = BoEventTypes.et_FORM_DATA_LOAD, BeforeAction = true, Type = type, ObjectKey = Udo.ObjectKeyXml(form, key) };
            if (!form.App.RaiseFormDataEvent(info))
            {
                Client.Print("REFUSED: FORM_DATA_LOAD " + form.UniqueID);
                return;
            }
            var log = Db.Query("SELECT \"LogTable\" FROM \"OUDO\" WHERE \"Code\" = @p0 AND \"CanLog\" = 'Y'", type).Rows.Select(r => Values.ToText(r[0])).FirstOrDefault();
            var matrix = (Matrix)form.Items.Item("3").Specific;
            if (!string.IsNullOrEmpty(log) && !string.IsNullOrEmpty(key) && UdoTables.Of(type) is UdoTables u)
                foreach (var r in Db.Query("SELECT \"LogInst\", " + Db.Quote(u.Key) + " FROM " + Db.Quote("@" + log) + " WHERE " + Db.Quote(u.Key) + " = @p0 ORDER BY 1",
                    u.IsDocument ? (object)int.Parse(key) : key).Rows)
                {
                    matrix.AddRow();
                    matrix.SetCellWithoutValidation(matrix.RowCount, "1", Values.ToText(r[0]));
                    matrix.SetCellWithoutValidation(matrix.RowCount, "2", Values.ToText(r[1]));
                }
            form.App.RaiseFormDataEvent(new BusinessObjectInfo { FormUID = form.UniqueID, FormTypeEx = form.TypeEx, EventType = BoEventTypes.et_FORM_DATA_LOAD, ActionSuccess = true, Type = type, ObjectKey = info.ObjectKey });
        }

        /// <summary>"Define New" chosen in a combo of a setup table: the client opens the table's setup screen.</summary>
        internal static bool DefineNewChosen(Form form, string item)
        {
            if (!(Of(form) is ClientScreen s && s.DefineNew.TryGetValue(item, out var setup))) return false;
            Open(form.App, All.First(x => x.Name == setup.Screen));
            return true;
        }

        internal static ClientScreen ByObject(string objectType) => All.FirstOrDefault(s => s.ObjectType != null && s.ObjectType == objectType);

        /// <summary>The client screen a form is, when it is one bound to the screen's object.</summary>
        internal static ClientScreen Of(Form form) =>
            All.FirstOrDefault(s => s.FormType == form.TypeEx && s.ObjectType != null && s.ObjectType == form.BusinessObject?.Type);

        /// <summary>The screens' entries in the client's menu (an entry the client already lists takes the screen's title).</summary>
        internal static void Build(Application app, MenuItem modules)
        {
            foreach (var s in All.Where(s => s.Menu != null))
            {
                if (app.Menus.Exists(s.Menu)) app.Menus.Item(s.Menu).String = s.Title;
                else modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = s.Menu, String = s.Title, Type = BoMenuType.mt_STRING });
            }
        }

        /// <summary>A shared layout takes the screen's tables in the order it lists its own (header, then lines); an item or
        /// column of a user field the table lacks stays, unbound.</summary>
        private static void OwnTables(XElement root, ClientScreen s)
        {
            var own = new[] { s.Header }.Concat(s.Lines).ToArray();
            var map = root.Descendants("datasource").Select(d => (string)d.Attribute("tablename")).Where(t => t != null).Select((t, i) => (t, i))
                .Where(p => p.i < own.Length).ToDictionary(p => p.t, p => own[p.i]);
            foreach (var a in root.Descendants().Attributes().Where(a => (a.Name == "tablename" || a.Name == "table") && map.ContainsKey(a.Value)).ToList())
                a.Value = map[a.Value];
            foreach (var bind in root.Descendants("databind").Where(b => ((string)b.Attribute("alias") ?? string.Empty).StartsWith("U_")).ToList())
                if (!Db.Columns((string)bind.Attribute("table")).Any(c => c.Name == (string)bind.Attribute("alias")))
                    bind.Remove();
        }

        /// <summary>Opens the screen from its layout (load events before and after); with a key, that record is loaded.</summary>
        internal static Form Open(Application app, ClientScreen s, string key = null)
        {
            var source = app.Forms.Active;
            var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ClientScreens", (s.Layout ?? s.Name) + ".xml");
            var root = XElement.Parse(File.ReadAllText(path));
            var x = root.Descendants("form").First();
            if (s.Layout != null) OwnTables(root, s);
            x.SetAttributeValue("FormType", s.FormType);
            x.SetAttributeValue("title", s.Title);
            x.SetAttributeValue("ObjectType", s.ObjectType);
            if (s.ObjectType != null)
                x.SetAttributeValue("mode", (int)(s.OpensInFind && string.IsNullOrEmpty(key) ? BoFormMode.fm_FIND_MODE : BoFormMode.fm_ADD_MODE));
            var form = FormXml.LoadForms(app, root.ToString(), null).FirstOrDefault();
            if (form != null && !form.Closed && s.ObjectType != null && !string.IsNullOrEmpty(key)) FormData.Load(form, key);
            // A matrix of a data table shows the rows of its query (the stand-in's plain query of a report).
            foreach (var m in form?.Items.All.Select(i => i.Specific).OfType<Matrix>().Where(m => m.Columns.All.Any(c => c.DataBind.ToDataTable)) ?? Enumerable.Empty<Matrix>())
                m.LoadFromDataSource();
            if (form != null && !form.Closed && s.Name == "ChangeLog") History(form, source);
            return form;
        }

        /// <summary>A screen of no object (Projects, Order Recommendation) lists its table's records in its matrix before its load events;
        /// Document Settings shows its one record.</summary>
        internal static void Loading(Form form)
        {
            if (All.FirstOrDefault(c => c.FormType == form.TypeEx && c.ObjectType == null && c.Header != null) is ClientScreen s) List(form, s);
        }

        internal static void List(Form form, ClientScreen s)
        {
            form.DataSources.DBDataSources.Item(s.Header).Query();
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.LoadFromDataSource();
            // Order Recommendation shows a row's items per purchase unit, its item's (OITM.NumInBuy).
            if (s.Name == "OrderRecommendation" && form.Items.Item("3").Specific is Matrix rec)
                for (int r = 1; r <= rec.RowCount; r++)
                    rec.SetCellValue("18", r, Values.ToText(Db.Query("SELECT \"NumInBuy\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", rec.CellValue("7", r)).Rows.Select(x => x[0]).FirstOrDefault()));
        }
    }
}
