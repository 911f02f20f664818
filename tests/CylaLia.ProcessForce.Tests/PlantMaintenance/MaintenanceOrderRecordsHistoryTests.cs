// The maintenance order screen's right click on a checklist line (MaintenanceOrderContextMenuInitializer): the
// records history is offered on a line that has an inspection reading of this order, not on one without.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class MaintenanceOrderRecordsHistoryTests
    {
        [Fact]
        public void TheHistoryIsOfferedOnTheChecklistLineWithAReading()
        {
            // Whole modules are installed, and the rows below are written by SQL before the form
            // opens.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mohist", "PlantMaintenance", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMTR\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MOStatus\") VALUES (1, 1, 'PUMP', 'RL'), (2, 2, 'PUMP', 'RL')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MTR2\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Type\", \"U_MICode\") VALUES " +
                "(1, 1, 1, 'IN', 'PUMP'), (1, 2, 2, 'IN', 'PUMP'), (2, 1, 1, 'IN', 'PUMP')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OIRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MaintenanceOrder\", \"U_MaintenanceOrderCheckpointLineNum\") VALUES " +
                "(1, 1, 'PUMP', '2', 2), (2, 2, 'PUMP', '1', 1)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is static and non-public, so it is found by reflection. Here it also sends menu
            // commands.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                // Menu 1290 is sent for this form, and the next assertion requires that the form
                // then shows DocEntry 1.
                run.Invoke(null, new object[] { application, "menu", new List<string> { "1290", form.UniqueID } });
                Assert.Equal("1", form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR").GetValue("DocEntry", 0).Trim());

                // The checklist matrix shows the lines of a task picked (its rows' LineNo name the order's lines).
                var checklist = form.DataSources.DataTables.Item("Checklist");
                // Two rows with LineNo 1 and 2 bring both checklist lines of order 1 into the
                // matrix.
                checklist.Rows.Add(2);
                checklist.SetValue("LineNo", 0, 1);
                checklist.SetValue("LineNo", 1, 2);
                ((Gui.Matrix)form.Items.Item("CheckMtx").Specific).LoadFromDataSource();
                var offered = new List<string>();
                // On the before-action pass of a right click on this form, the handler copies the
                // form's menu UIDs. bubble stays true so the event goes on.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (!info.BeforeAction || info.FormUID != form.UniqueID) return;
                    for (int i = 0; i < form.Menu.Count; i++) offered.Add(form.Menu.Item(i).UID);
                };
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "CheckMtx", "Sequence", "1" } });
                Assert.Contains("DORBEFEN_MaintainableItem_ShowRecordsHistory", offered);
                // The list is cleared so the second check sees only what row 2 offered.
                offered.Clear();
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "CheckMtx", "Sequence", "2" } });
                Assert.DoesNotContain("DORBEFEN_MaintainableItem_ShowRecordsHistory", offered);
            }
            finally
            {
                // The connection is released in finally, whatever the assertions do.
                company.Disconnect();
            }
        }
    }
}
