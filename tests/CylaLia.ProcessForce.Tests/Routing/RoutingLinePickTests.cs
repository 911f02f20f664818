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
    /// <summary>The routing screen's operation lines: the operation picked from the line's list becomes the line's operation.</summary>
    public class RoutingLinePickTests
    {
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void TheOperationPickedBecomesTheLinesOperation()
        {
            Company company = FreshDatabase.Make("sbo_test_s15dist_oprpick", "Routings", "Operations");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'WELD', 'Welding')");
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
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG1");
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("rtgOprMtx").Specific).LoadFromDataSource();
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "rtgOprMtx", "oprCodCol", "1", "2" } });

                Assert.Equal("WELD", lines.GetValue("U_OprCode", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
