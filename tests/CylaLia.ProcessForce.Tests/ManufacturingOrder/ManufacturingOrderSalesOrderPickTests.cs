// The manufacturing order screen's sales order list (CFL_15; the form XML holds no lists, so the test puts it on the
// sales order matrix of the opened order): its choose-from-list handler (.3.3) opens the data selector with the open
// sales order lines of the order's item, and the line picked there goes onto the order (.34 LoadSalesOrdersToMor,
// called by the handler's OnDataSelectionAfter).
using System.Collections.Generic;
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
    public class ManufacturingOrderSalesOrderPickTests
    {
        [Fact]
        public void TheSalesOrderLinePickedInTheSelectorGoesOntoTheOrder()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_s26_s26mosel_so", new[] { "OADP" }, "ManufacturingOrder", "ItemDetails", "Configuration", "ManufacturingRelations");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'BREAD', 10, 'RL'); " +
                "INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"DocStatus\") VALUES (7, 70, 'O'); " +
                "INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"VisOrder\", \"ItemCode\", \"Dscription\", \"Quantity\", \"InvQty\", \"WhsCode\", \"LineStatus\") VALUES " +
                "(7, 0, 0, 'CAKE', 'Cake', 1, 1, '01', 'O'), (7, 1, 1, 'BREAD', 'Bread', 3, 3, '01', 'O'), (7, 2, 2, 'BREAD', 'Bread', 4, 4, '01', 'O')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            form.ChooseFromLists.Add(new Gui.ChooseFromListCreationParams { UniqueID = "CFL_15", ObjectType = "17" });
            ((Gui.Matrix)form.Items.Item("SalesOrd").Specific).Columns.Item("docCol").ChooseFromListUID = "CFL_15";

            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "SalesOrd", "docCol", "1", "7" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal(2, ((Gui.Grid)selector.Items.Item("grid").Specific).Rows.Count);
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR6");
            Assert.Equal("7 70 2 BREAD 4", string.Join(" ", new[] { "U_DocEntry", "U_DocNo", "U_LineNo", "U_ItemCode", "U_Quantity" }
                .Select(f => lines.GetValue(f, 0).Trim().Replace(".000000", ""))));
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            form.Close();
            company.Disconnect();
        }
    }
}
