// The task screen (form DORBEFEN_Task): the class picked in the class box's list becomes the task's class,
// and the checkpoint picked in a checklist line's checkpoint list fills that line from the checkpoint
// (code, scope, type, numbered by ten).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Single test of the task screen's pick lists: a class and a checkpoint are seeded, picked
    /// through the client's choose command, and the resulting header and checklist line values are
    /// read back from the form's data sources.
    /// </summary>
    public class TaskChoicesTests
    {
        [Fact]
        public void TheClassAndTheCheckpointPickedFillTheTask()
        {
            // The fresh database gets the task, template checkpoint, maintainable item, priority
            // and class objects. The company it returns is disconnected in the finally block even
            // when an assertion fails.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_task2", "PlantMaintenance.Task", "PlantMaintenance.TemplateCheckpoint",
                "PlantMaintenance.MaintainableItem", "PlantMaintenance.Priority", "CommonMasterData.Class");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Class PUMPS and checkpoint CP1 are written straight into the user tables, so
                // each pick list has exactly one row. CP1's scope and type are the values the
                // checklist line is expected to copy.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OCLS\" (\"Code\", \"Name\") VALUES ('PUMPS', 'Pumps')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OTCH\" (\"Code\", \"Name\", \"U_CheckScope\", \"U_Type\") VALUES ('CP1', 'CP1', 'Check the seal', 'QS')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                // The UI assembly is loaded before these register calls, so its handlers are
                // registered before the form is opened and the picks below are made.
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
                // The checklist matrix is bound to @DORBEFEN_TSK1. One empty record is inserted
                // and loaded into the matrix so that row 1 exists for the checkpoint pick.
                Gui.DBDataSource line = form.DataSources.DBDataSources.Item("@DORBEFEN_TSK1");
                line.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("DORBEFEN_TSK1").Specific).LoadFromDataSource();

                // Run is a non-public static method of SAPbouiCOM.Commands, found by reflection.
                // It takes the application, a command name, and a list naming the form, the item
                // (for a matrix also the column and row) and the value picked.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ClassTbx", "PUMPS" } });
                // Row "1" is the matrix's first row, shown from record 0 inserted above.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_TSK1", "CheckCode", "1", "CP1" } });

                // The picked class lands in the header table @DORBEFEN_OTSK, not in the line
                // table.
                Assert.Equal("PUMPS", form.DataSources.DBDataSources.Item("@DORBEFEN_OTSK").GetValue("U_Class", 0).Trim());
                Assert.Equal("CP1", line.GetValue("U_CheckCode", 0).Trim());
                Assert.Equal("Check the seal", line.GetValue("U_CheckScope", 0).Trim());
                Assert.Equal("QS", line.GetValue("U_Type", 0).Trim());
                // The sequence is parsed as a double with the invariant culture and truncated, so
                // any decimal rendering of the stored number compares as 10 on any machine
                // culture; 10 is the first line when lines are numbered by ten.
                Assert.Equal(10, (int)double.Parse(line.GetValue("U_Sequence", 0), System.Globalization.CultureInfo.InvariantCulture));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
