// The manufacturing order screen's right-click entries that post through the API: the adjustment of a document line
// of the order's documents table (DORBEFEN_InvAdj: the series question of .2, the action of .27, 005 CreateAdjustment)
// and the purchase order of the order's service resources (SubCntrCrtPO: .27 with .9, 005 CreateProcurmentDocumentForService,
// its draft opened in the client and then removed).
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Tests two right-click entries of the manufacturing order screen that post through the API.
    /// OpenOrder seeds a fresh database and loads order 1, and RightClickAndPick fires a right
    /// click and picks the entry for the user. Each test closes every open form at the end so the
    /// next one starts clean.
    /// </summary>
    public class ManufacturingOrderAdjustmentAndServicePurchaseTests
    {
        /// <summary>
        /// Creates the database, runs the given SQL through the returned recordset, connects the UI
        /// API, registers the handlers and loads order 1 through find mode. The caller gets the
        /// application and the recordset back for its own checks and its clean-up.
        /// </summary>
        static Gui.Form OpenOrder(string database, string[] sql, out Gui.Application application, out Recordset rs)
        {
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB", "IGE1", "IGN1", "JDT1" }, "ManufacturingOrder", "ItemDetails", "Configuration",
                "ManufacturingRelations", "Operations", "Resources", "OperationTimeRecordings", "PickOrder", "PickReceipt", "QualityControl.QualityControlTest", "ResourcesProperty");
            rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string statement in sql)
                rs.DoQuery(statement);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            return form;
        }

        /// <summary>
        /// Right-clicks at the given place and, on the before-action event for this form, activates
        /// menuUid as if the user had picked that entry. The finally block removes the handler even
        /// when the click throws, so it cannot fire on a later right click.
        /// </summary>
        static void RightClickAndPick(Gui.Application application, Gui.Form form, string menuUid, params string[] place)
        {
            Gui.RightClickEventHandler click = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID) application.ActivateMenuItem(menuUid);
            };
            application.RightClickEvent += click;
            try
            {
                // The place follows the form UID in the argument list: for example "Documents",
                // "noCol", "1" aims at item Documents, column noCol, row 1.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new[] { form.UniqueID }.Concat(place).ToList() });
            }
            finally
            {
                application.RightClickEvent -= click;
            }
        }

        [Fact]
        public void TheAdjustmentOfAnIssueLineReceiptsItBackAndTakesItOffTheItemsActualQuantity()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_adj", new[]
            {
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('RM', 'Flour')",
                "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W1', 'Main')",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 10, 'RL')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_WhsCode\", \"U_PlannedQty\", \"U_ActualQty\", \"U_IssueType\") VALUES (1, 1, 1, 'RM', 'W1', 10, 4, 'M')",
                "INSERT INTO \"OIGE\" (\"DocEntry\", \"DocNum\") VALUES (5, 5)",
                "INSERT INTO \"IGE1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\", \"WhsCode\", \"U_DocEntry\", \"U_ItemType\", \"U_LineNum\") VALUES (5, 0, 'RM', 4, 'W1', '1', 'IT', 1)",
            }, out Gui.Application application, out Recordset rs);
            try
            {
                // Right-clicks row 1 of the order's documents grid and picks the adjustment entry.
                RightClickAndPick(application, order, "DORBEFEN_InvAdj", "Documents", "noCol", "1");

                rs.DoQuery("SELECT \"ItemCode\", \"Quantity\", \"WhsCode\", \"U_BaseType\", \"U_BaseEntry\", \"U_BaseLine\" FROM \"IGN1\"");
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("RM 4 W1 60 5 0", $"{rs.Fields.Item(0).Value} {rs.Fields.Item(1).Value} {rs.Fields.Item(2).Value} {rs.Fields.Item(3).Value} {rs.Fields.Item(4).Value} {rs.Fields.Item(5).Value}");
                rs.DoQuery("SELECT \"U_ActualQty\" FROM \"@DORBEFEN_MOR3\"");
                // The actual quantity drops from 4 by the 4 received back, to 0.
                Assert.Equal(0.0, System.Convert.ToDouble(rs.Fields.Item(0).Value));
                // The order's documents now list the receipt as the adjustment of the issue line.
                Assert.Equal(new[] { "60 5 0 0", "59 1 0 5" }, CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools.DocumentsTools.GetLinkedDocumentsCollection(string.Empty, 1)
                    .Select(d => $"{d.OperationType} {d.OperationEntry} {d.OperationLine} {d.AdjustOperationEntry}").ToArray());
            }
            finally
            {
                // ToList takes a snapshot first, because closing forms changes the collection
                // being walked.
                foreach (Gui.Form form in Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i)).ToList())
                    form.Close();
            }
        }

        [Fact]
        public void ThePurchaseOrderEntryDraftsOneOrderPerVendorOfTheServiceResources()
        {
            // Two service resources share item PAINT, but only PAINTER has a vendor (V1). The
            // order has a machine line (PRESS) and two service lines (PAINTER and NOVEND).
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_po", new[]
            {
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('PAINT', 'Painting service')",
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V1', 'Painter', 'S')",
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscType\", \"U_VendorCode\", \"U_ItemCode\") VALUES ('PAINTER', 'PAINTER', 'PAINTER', 'S', 'V1', 'PAINT'), ('NOVEND', 'NOVEND', 'NOVEND', 'S', '', 'PAINT')",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 10, 'RL')",
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_Active\", \"U_Qty\") VALUES " +
                    "(1, 1, 1, 'RT', 1, 'OP10', 'PRESS', 'M', 'Y', 10), (1, 2, 2, 'RT', 1, 'OP10', 'PAINTER', 'S', 'Y', 0), (1, 3, 3, 'RT', 1, 'OP10', 'NOVEND', 'S', 'Y', 0)",
            }, out Gui.Application application, out Recordset rs);
            // The draft is read at the moment the draft form (type 142) finishes loading, because
            // the draft is gone again by the time the right click returns.
            string drafted = null;
            Gui.ItemEventHandler opened = (string formUid, ref Gui.ItemEvent e, out bool bubble) =>
            {
                bubble = true;
                // Only the after-action form load of type 142 is handled, so the query runs once
                // the draft form is open.
                if (e.FormTypeEx == "142" && e.EventType == Gui.BoEventTypes.et_FORM_LOAD && !e.BeforeAction)
                {
                    rs.DoQuery("SELECT H.\"ObjType\", H.\"CardCode\", L.\"ItemCode\", L.\"Quantity\", L.\"U_DocEntry\", L.\"U_LineNum\", L.\"U_ItemType\" FROM \"ODRF\" H JOIN \"DRF1\" L ON L.\"DocEntry\" = H.\"DocEntry\"");
                    // Keeps the seven columns of the first draft line joined by spaces.
                    drafted = string.Join(" ", Enumerable.Range(0, 7).Select(i => System.Convert.ToString(rs.Fields.Item(i).Value)));
                }
            };
            application.ItemEvent += opened;
            try
            {
                RightClickAndPick(application, order, "SubCntrCrtPO", "docEntry");

                Assert.Equal("22 V1 PAINT 10 1 2 RS", drafted);
                rs.DoQuery("SELECT COUNT(*) FROM \"ODRF\"");
                // No draft is left afterwards, so the draft only lived while its form was open.
                Assert.Equal(0, System.Convert.ToInt32(rs.Fields.Item(0).Value));
            }
            finally
            {
                // The item event handler is removed before the forms are closed, so closing them
                // does not run the draft query again.
                application.ItemEvent -= opened;
                foreach (Gui.Form form in Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i)).ToList())
                    form.Close();
            }
        }
    }
}
