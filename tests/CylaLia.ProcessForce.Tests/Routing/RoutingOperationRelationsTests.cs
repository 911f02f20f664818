// The routing screen's "operation relations" entry of the operations matrix's right-click menu
// (RoutingContextMenuEventHandler) opens the relations screen (DORBEFEN_RtgOprRel) for the clicked operation; the
// operation picked there from its list (RoutingOperationRelationsEventHandler, the data selector) becomes its
// predecessor, OK writes it back into the routing and the routing's Update keeps it in the database.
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

namespace CylaLia.ProcessForce.Tests.Routing
{
    public class RoutingOperationRelationsTests
    {
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void ThePredecessorPickedInTheRelationsScreenIsKeptWithTheRouting()
        {
            Company company = FreshDatabase.Make("sbo_test_s16s16rtr_rel", "Routings", "Operations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'DRL', 'Drilling'), ('3', '3', 'PNT', 'Painting')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_13").LoadForm();
            try
            {
                var messages = new List<string>();
                application.StatusBarEvent += (text, type) => { if (type != Gui.BoStatusBarMessageType.smt_Success) messages.Add(text); };
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-R";
                ((Gui.EditText)form.Items.Item("rtgNamBox").Specific).Value = "Cut, drill, paint";
                var operations = (Gui.Matrix)form.Items.Item("rtgOprMtx").Specific;
                string[] codes = { "CUT", "DRL", "PNT" };
                for (int row = 1; row <= 3; row++)
                {
                    operations.AddRow(1, -1);
                    ((Gui.EditText)operations.Columns.Item("oprSeqCol").Cells.Item(row).Specific).Value = (row * 10).ToString();
                    ((Gui.EditText)operations.Columns.Item("oprCodCol").Cells.Item(row).Specific).Value = codes[row - 1];
                }
                form.Items.Item("1").Click();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-R";
                form.Items.Item("1").Click();

                // The relations entry of the third operation (PNT) is clicked while the menu is shown.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID) application.ActivateMenuItem("_RTGOPERReL2");
                };
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "rtgOprMtx", "oprCodCol", "3" } });
                Gui.Form relations = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_RtgOprRel", relations.TypeEx);

                // The user opens the grid's list of the operations PNT may wait for (CUT, DRL), picks CUT and presses OK.
                run.Invoke(null, new object[] { application, "choose", new List<string> { relations.UniqueID, "oprGrd", "OprCode", "0", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                Assert.Equal("CUT", ((Gui.Grid)relations.Items.Item("oprGrd").Specific).DataTable.GetValue("OprCode", 0));
                run.Invoke(null, new object[] { application, "press", new List<string> { relations.UniqueID, "1" } });
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                form.Items.Item("1").Click();

                Assert.Equal("", string.Join(" | ", messages));
                rs.DoQuery("SELECT T1.\"U_OprCode\", T0.\"U_POprLine\", T1.\"U_HasRelations\", T1.\"U_RelationType\" FROM \"@DORBEFEN_RTG5\" T0 JOIN \"@DORBEFEN_RTG1\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"LineId\" = T0.\"U_BaseLine\" WHERE T0.\"U_POprLine\" <> ''");
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("PNT 1 Y LG", string.Join(" ", Enumerable.Range(0, 4).Select(i => rs.Fields.Item(i).Value.ToString().Trim())));
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
