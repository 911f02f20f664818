/*
 * Each test builds a fresh database and drives the add-on's pick order or pick receipt screen
 * through the UI API, then checks what was posted. Open seeds the shared stock and the test's
 * rows, connects to the client and registers the add-on's event handlers. RightClick finds pick
 * document 1 and picks a context menu entry, which opens the data window; the test then clicks
 * that window's OK. Value reads back one concatenated string, so a single assertion checks several
 * posted fields. Open must run before Value, because Value uses the recordset that Open stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick documents' data window's OK (PickOrderMessangerEventHandler, DORBEFEN_DCF) posting a pick order's or pick
    /// receipt's picked lines through the API's actions: the goods issue for production or maintenance, the goods
    /// receipt from production with its backflush, the delivery; the pick document and the order follow.
    /// </summary>
    public class PickDocumentActionsTests
    {
        /// <summary>
        /// Shared stock for every test: warehouse 01 with 5 each of batch-managed A (all in batch
        /// B1) and plain C, and FG with none on hand. A default numbering series is set for each
        /// object code the postings use. ON CONFLICT overwrites a default that the fresh database
        /// already holds, instead of failing the whole batch.
        /// </summary>
        const string Stock = "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('01', 'Main');" +
            "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\", \"OnHand\") VALUES ('A', 'A', 'Y', 5), ('C', 'C', 'N', 5), ('FG', 'FG', 'N', 0);" +
            "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\") VALUES ('A', '01', 5), ('C', '01', 5);" +
            "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'A', 1, 'B1');" +
            "INSERT INTO \"NNM1\" (\"Series\", \"SeriesName\", \"ObjectCode\") VALUES (9060, 'GI', '60'), (9030, 'JE', '30'), (9059, 'GR', '59'), (9015, 'DN', '15');" +
            "INSERT INTO \"ONNM\" (\"ObjectCode\", \"DfltSeries\") VALUES ('60', 9060), ('30', 9030), ('59', 9059), ('15', 9015) ON CONFLICT (\"ObjectCode\") DO UPDATE SET \"DfltSeries\" = EXCLUDED.\"DfltSeries\";" +
            "INSERT INTO \"OBTQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES (1, 'A', 1, '01', 5, 1)";

        /// <summary>
        /// Set by each Open call and reused by Value, so it always points at the database of the
        /// test that ran Open last.
        /// </summary>
        static Recordset rs;

        /// <summary>
        /// The database name gets the "sbo_test_pick_" prefix. userFieldTables names the tables
        /// given user fields, and tables names the add-on objects whose tables are created.
        /// ConnectionHolder.Application is set, and the UI assembly is loaded, before the two
        /// registration calls run.
        /// </summary>
        static Gui.Application Open(string database, string[] userFieldTables, string sql, params string[] tables)
        {
            rs = (Recordset)FreshDatabase.MakeWithUserFields("sbo_test_pick_" + database, userFieldTables, tables).GetBusinessObject(BoObjectTypes.BoRecordset);
            // Stock and the test's rows go in one batch, so the test's rows can refer to warehouse
            // 01, the items and batch B1.
            rs.DoQuery(Stock + ";" + sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        /// <summary>The pick document's screen (found by number 1), right-clicked on its first line, its entry picked: the data window opened.</summary>
        static Gui.Form RightClick(Gui.Application application, string formType, string matrix, string menuUid)
        {
            // Activates 1281 to put the form in find mode, types 1 into the number box and presses
            // button 1, which loads pick document 1. The same box, porDNmBox, is used on both the
            // order screen (DORBEFEN_24) and the receipt screen (DORBEFEN_53).
            Gui.Form form = FormDispatcher.Dispatch(formType).LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = "1";
            form.Items.Item("1").Click();
            // The handler picks the wanted entry while the context menu is up: only in the
            // before-action phase and only for this form. Setting bubble to true lets the client's
            // own right-click handling go on. Each call adds another handler to this application.
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    application.ActivateMenuItem(menuUid);
            };
            // Reaches the non-public Commands.Run by reflection to raise a right click on row 1,
            // column rqIItCCol, of the given matrix. That right click fires the handler above.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, matrix, "rqIItCCol", "1" } });
            Gui.Form window = application.Forms.ActiveForm;
            // Checks that the menu entry opened the data window itself, so the OK clicked by the
            // caller belongs to it.
            Assert.Equal("DORBEFEN_DCF", window.TypeEx);
            return window;
        }

        /// <summary>
        /// Returns the first field of the first row. This is why each query joins its values with
        /// || into one string.
        /// </summary>
        static object Value(string sql)
        {
            rs.DoQuery(sql);
            return rs.Fields.Item(0).Value;
        }

        /// <summary>
        /// Pick order 1, open, plus the start of a line insert that each test completes. The column
        /// order is item, document type, base type, base entry and line, business partner, source
        /// warehouse, planned, picked and issued.
        /// </summary>
        const string PickOrder = "INSERT INTO \"@DORBEFEN_OPOR\" (\"DocEntry\", \"DocNum\", \"U_Status\") VALUES (1, 1, 'O');" +
            "INSERT INTO \"@DORBEFEN_POR1\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"U_ItemCode\", \"U_DocType\", \"U_BaseType\", \"U_BaseEntry\", \"U_BaseLineNo\", \"U_BPCode\", \"U_SrcWhsCode\", \"U_PlannedQty\", \"U_PickedQty\", \"U_IssuedQty\") VALUES ";

        [Fact]
        public void TheProductionIssuePostsThePickedBatchesAndBooksThemOnTheOrderLine()
        {
            Gui.Application application = Open("prod", new[] { "IGE1" },
                PickOrder + "(1, 1, 0, 'A', '60', '999000001', 7, 2, '', '01', 3, 2, 0);" +
                "INSERT INTO \"@DORBEFEN_POR2\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"U_ItemCode\", \"U_BnDistNumber\", \"U_Quantity\", \"U_Issued\", \"U_ReqItmLn\") VALUES (1, 1, 0, 'A', 'B1', 2, 'N', 1);" +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_PlannedQty\", \"U_ActualQty\") VALUES (7, 1, 2, 'A', 3, 0.5)",
                "PickOrder", "ManufacturingOrder");
            RightClick(application, "DORBEFEN_24", "porRqIMtx", "DORBEFEN_PickListAddGIssueDocumentMOR").Items.Item("1").Click();

            // The batch row matches Q.Quantity = 3 only once 2 of B1's 5 have left warehouse 01 (5
            // − 2 = 3). So the issue line and the batch drawdown are checked together.
            Assert.Equal("2|7|2|IT|DORBEFEN_PickOrder|B1", Value("SELECT CAST(L.\"Quantity\" AS int) || '|' || L.\"U_DocEntry\" || '|' || L.\"U_LineNum\" || '|' || L.\"U_ItemType\" || '|' || L.\"U_BaseType\" || '|' || N.\"DistNumber\" FROM \"IGE1\" L, \"OBTQ\" Q JOIN \"OBTN\" N ON N.\"AbsEntry\" = Q.\"MdAbsEntry\" WHERE Q.\"Quantity\" = 3"));
            // The 2 picked move to issued (0 + 2, leaving 0 picked), the picked row is flagged Y,
            // and the component's actual quantity becomes 0.5 + 2 = 2.5.
            Assert.Equal("2|0|Y|2.5", Value("SELECT CAST(R.\"U_IssuedQty\" AS int) || '|' || CAST(R.\"U_PickedQty\" AS int) || '|' || P.\"U_Issued\" || '|' || CAST(M.\"U_ActualQty\" AS real) FROM \"@DORBEFEN_POR1\" R, \"@DORBEFEN_POR2\" P, \"@DORBEFEN_MOR3\" M"));
        }

        [Fact]
        public void TheMaintenanceIssuePostsTheMaintenanceLinesOnly()
        {
            Gui.Application application = Open("maint", new[] { "IGE1" },
                PickOrder + "(1, 1, 0, 'C', '60', '999000004', 3, 1, '', '01', 2, 2, 0), (1, 2, 1, 'C', '60', '999000001', 7, 1, '', '01', 1, 1, 0);" +
                "INSERT INTO \"@DORBEFEN_MTR3\" (\"DocEntry\", \"LineId\", \"U_ItemCode\", \"U_Quantity\", \"U_ActualQty\") VALUES (3, 1, 'C', 2, 0)",
                "PickOrder", "PlantMaintenance.MaintenanceOrder");
            // The pick order screen serves only as the parent whose UID the window is given. No
            // document is found on it.
            Gui.Form parent = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            // The window as the repeat version .2 of the pick order's right click opens it (the built one has no maintenance entry).
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            // The item type is created with nonPublic set to true, and the list is built as a List
            // of that type through MakeGenericType, so OpenForm receives the exact list type it
            // takes.
            Type itemType = ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger.PickOrderMessangerDataItem");
            var fields = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            // Each entry is "data source|default value". A name containing "Da" becomes a date
            // field and every other name a long text field; DMemDS's default, "Maintenance", is
            // the text later found in the issue's Comments.
            foreach (var field in new[] { "DSerDS|0", "jSerDS|0", "DDaDS|20310315", "TDaTDS|20310315", "DMemDS|Maintenance", "JMemDS|" })
            {
                string[] f = field.Split('|');
                object item = Activator.CreateInstance(itemType, true);
                foreach (var p in new Dictionary<string, object> { { "Caption", f[0] }, { "FormItemUID", "_" + f[0] }, { "UserDataSourceUID", f[0] }, { "DefaultValue", f[1] }, { "UdoDataLength", 254 },
                    { "FormItemType", Gui.BoFormItemTypes.it_EDIT }, { "UDOType", f[0].Contains("Da") ? Gui.BoDataType.dt_DATE : Gui.BoDataType.dt_LONG_TEXT } })
                    itemType.GetProperty(p.Key).SetValue(item, p.Value);
                fields.Add(item);
            }
            // Calls the window's static OpenForm directly with these arguments in place of a right
            // click.
            var window = (Gui.Form)ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger.PickOrderMessanger").GetMethod("OpenForm")
                .Invoke(null, new object[] { "11111113333", "1", "Maintenance", fields, parent.UniqueID });
            window.Items.Item("1").Click();

            // One issue line of 2 with base entry 1 and base type DORBEFEN_PickOrder. C's stock in
            // 01 falls from 5 to 3.
            Assert.Equal("2|1|DORBEFEN_PickOrder|Maintenance|3", Value("SELECT CAST(L.\"Quantity\" AS int) || '|' || L.\"U_BaseEntry\" || '|' || L.\"U_BaseType\" || '|' || H.\"Comments\" || '|' || CAST(W.\"OnHand\" AS int) FROM \"IGE1\" L JOIN \"OIGE\" H ON H.\"DocEntry\" = L.\"DocEntry\", \"OITW\" W WHERE W.\"ItemCode\" = 'C'"));
            // Sums over both lines: issued 2 + 0 = 2, and picked 0 + 1 = 1, because the second
            // line's 1 stays picked.
            Assert.Equal("2|1", Value("SELECT CAST(SUM(\"U_IssuedQty\") AS int) || '|' || CAST(SUM(\"U_PickedQty\") AS int) FROM \"@DORBEFEN_POR1\""));
            // The maintenance row's actual quantity goes from 0 to the 2 issued.
            Assert.Equal(2.0, Convert.ToDouble(Value("SELECT \"U_ActualQty\" FROM \"@DORBEFEN_MTR3\"")));
        }

        [Fact]
        public void TheProductionReceiptReceivesTheProductAndBackflushesTheOrdersLines()
        {
            // Receipt line of FG for order 7: 4 planned, 2 picked. Order 7 is for 4 FG. Component
            // C has issue type B and 8 planned; component A has issue type M and 4 planned.
            Gui.Application application = Open("rcpt", new[] { "IGE1", "IGN1" },
                "INSERT INTO \"@DORBEFEN_OPRE\" (\"DocEntry\", \"DocNum\", \"U_Status\") VALUES (1, 1, 'O');" +
                "INSERT INTO \"@DORBEFEN_PRE1\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"U_ItemCode\", \"U_DocType\", \"U_BaseType\", \"U_BaseRef\", \"U_BaseEntry\", \"U_BaseLineNo\", \"U_DstWhsCode\", \"U_PlannedQty\", \"U_PickedQty\", \"U_ReceiptedQty\") " +
                "VALUES (1, 1, 0, 'FG', '59', '999000001', 'HR', 7, 0, '01', 4, 2, 0);" +
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_ActualQty\") VALUES (7, 7, 'FG', 4, 0);" +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_WhsCode\", \"U_IssueType\", \"U_PlannedQty\", \"U_ActualQty\") VALUES (7, 1, 1, 'C', '01', 'B', 8, 0), (7, 2, 2, 'A', '01', 'M', 4, 0)",
                "PickReceipt", "ManufacturingOrder", "QualityControl.QualityControlTest");
            RightClick(application, "DORBEFEN_53", "preRqIMtx", "DORBEFEN_PickListAddGReceiptDocumentMOR").Items.Item("1").Click();

            // The 2 picked FG are received, with base type DORBEFEN_PickReceipt.
            Assert.Equal("FG 2 DORBEFEN_PickReceipt", Value("SELECT \"ItemCode\" || ' ' || CAST(\"Quantity\" AS int) || ' ' || \"U_BaseType\" FROM \"IGN1\""));
            Assert.Equal("C 4 7 1", Value("SELECT \"ItemCode\" || ' ' || CAST(\"Quantity\" AS int) || ' ' || \"U_DocEntry\" || ' ' || \"U_LineNum\" FROM \"IGE1\""));
            // Order 7 actual 0 → 2, C actual 0 → 4, and A with issue type M stays 0. The receipt
            // line's 2 move from picked to receipted.
            Assert.Equal("2|4|0|0|2", Value("SELECT CAST(O.\"U_ActualQty\" AS int) || '|' || CAST(C.\"U_ActualQty\" AS int) || '|' || CAST(A.\"U_ActualQty\" AS int) || '|' || CAST(R.\"U_PickedQty\" AS int) || '|' || CAST(R.\"U_ReceiptedQty\" AS int) " +
                "FROM \"@DORBEFEN_OMOR\" O, \"@DORBEFEN_MOR3\" C, \"@DORBEFEN_MOR3\" A, \"@DORBEFEN_PRE1\" R WHERE C.\"U_ItemCode\" = 'C' AND A.\"U_ItemCode\" = 'A'"));
        }

        [Fact]
        public void TheDeliveryPostsTheSalesOrderLinesOfEachCustomer()
        {
            // No table gets user fields here, since the delivery lines are checked only by
            // standard columns.
            Gui.Application application = Open("dlv", new string[0],
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C1', 'Customer');" +
                PickOrder + "(1, 1, 0, 'C', '15', '17', 40, 3, 'C1', '01', 2, 2, 0)",
                "PickOrder");
            RightClick(application, "DORBEFEN_24", "porRqIMtx", "DORBEFEN_PickListAddDeliveryDocument").Items.Item("1").Click();

            Assert.Equal("C1|2|17|40|3|3", Value("SELECT H.\"CardCode\" || '|' || CAST(L.\"Quantity\" AS int) || '|' || L.\"BaseType\" || '|' || L.\"BaseEntry\" || '|' || L.\"BaseLine\" || '|' || CAST(W.\"OnHand\" AS int) FROM \"ODLN\" H JOIN \"DLN1\" L ON L.\"DocEntry\" = H.\"DocEntry\", \"OITW\" W WHERE W.\"ItemCode\" = 'C'"));
            Assert.Equal(2.0, Convert.ToDouble(Value("SELECT \"U_IssuedQty\" FROM \"@DORBEFEN_POR1\"")));
        }
    }
}
