// The PM schedule screen's tool lines (CT_PFPMS10): the serial number list (CFL_ToolSerialNo, the serial numbers
// 10000045) offers only the serials of the line's item; the serial picked is the line's (its AbsEntry, with its
// number as the description).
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
    public class PMScheduleToolSerialPickTests
    {
        /// <summary>
        /// The line's item is DRILL, and two serials are offered through the serial list. The
        /// serial of the other item must be refused and the DRILL serial accepted.
        /// </summary>
        [Fact]
        public void OnlyASerialOfTheLinesItemIsPicked()
        {
            // FreshDatabase.Make returns a connected Company for a database built from the named
            // tables. The try/finally disconnects it even when an assertion fails.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmstsn", "PlantMaintenance.Schedule");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Both items are serial managed, and each gets one serial. AbsEntry 1 is D-001 of
                // DRILL and AbsEntry 2 is S-001 of SAW.
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('DRILL', 'Drill', 'Y'), ('SAW', 'Saw', 'Y')");
                rs.DoQuery("INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'DRILL', 1, 'D-001'), (2, 'SAW', 1, 'S-001')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
                Gui.DBDataSource tools = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS10");
                // A record is inserted only when the tool lines are empty, so row 0 exists either
                // way for the SetValue and GetValue calls on row 0.
                if (tools.Size == 0) tools.InsertRecord(0);
                tools.SetValue("U_ItemCode", 0, "DRILL");
                ((Gui.Matrix)form.Items.Item("CT_PFPMS10").Specific).LoadFromDataSource();
                // Commands.Run is static and non-public, so it is reached through reflection. It
                // is invoked with the application, a verb and a list of string arguments.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                // Value "2" is the SAW serial, which does not belong to the line's DRILL item, so
                // U_SerialNo stays empty.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "CT_PFPMS10", "SerialNoCol", "1", "2" } });
                Assert.Equal("", tools.GetValue("U_SerialNo", 0).Trim());

                // Value "1" is DRILL's serial. The line keeps its AbsEntry "1" as U_SerialNo and
                // its DistNumber D-001 as U_Description.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "CT_PFPMS10", "SerialNoCol", "1", "1" } });
                Assert.Equal("1", tools.GetValue("U_SerialNo", 0).Trim());
                Assert.Equal("D-001", tools.GetValue("U_Description", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
