/*
 * Starts the UI add-on inside the test process: it connects to the running client, loads the UI
 * assembly and registers its event handlers. It then loads the routing form and writes one
 * resource line into its data sources directly. The pick is sent through the client's non-public
 * command runner. The test checks that the DB data source and the grid's DataTable both carry the
 * picked resource's code.
 */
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

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>The routing screen's resource lines: the resource picked from a line's list becomes the line's (an operation's pick: RoutingOperationPickTests).</summary>
    public class RoutingLinePickTests
    {
        /// <summary>
        /// The non-public static Run of SAPbouiCOM.Commands, taken by reflection from the UI API
        /// assembly; it is invoked with the application, a command word and that command's
        /// arguments.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void TheResourcePickedBecomesTheResourceLinesResource()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rscpick", "Routings", "Resources");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"U_RscCode\", \"U_RscName\", \"U_RscType\") VALUES ('1', 'DRILL', 'Drill', 'M')");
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
                application.ActivateMenuItem("1282");
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                lines.Clear();
                lines.InsertRecord(0);
                lines.SetValue("U_RtgOprCode", 0, "1");
                lines.SetValue("U_RtgOprRscCode", 0, "1");
                Gui.DataTable shown = form.DataSources.DataTables.Item("OprRscDT");
                shown.Rows.Add();
                shown.SetValue("U_RtgOprCode", 0, 1);
                shown.SetValue("U_RtgOprRscCode", 0, 1);
                // Chooses Code "1", DRILL, for grid row "0" of rtgRscGrd on this form.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "rtgRscGrd", "U_RscCode", "0", "1" } });

                // Only the data source value is trimmed; the DataTable value is compared as it is.
                Assert.Equal("DRILL", lines.GetValue("U_RscCode", 0).Trim());
                Assert.Equal("DRILL", shown.GetValue("U_RscCode", 0));
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
