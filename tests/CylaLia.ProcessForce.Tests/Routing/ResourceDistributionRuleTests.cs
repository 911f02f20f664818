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
    /// <summary>
    /// The routing screen's resource grid: its distribution rule link opens the distribution rule
    /// selection screen; the rule picked there lands in the resource line when OK is pressed.
    /// </summary>
    public class ResourceDistributionRuleTests
    {
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void TheRulePickedForAResourceLandsInItsLine()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rule2", "Routings");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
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
                Gui.DBDataSource resources = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                resources.Clear();
                resources.InsertRecord(0);
                Gui.DataTable shown = form.DataSources.DataTables.Item("OprRscDT");
                shown.Rows.Add();
                shown.SetValue("U_RtgCode", 0, "RTG-D");
                shown.SetValue("U_RtgOprCode", 0, 1);
                shown.SetValue("U_RscCode", 0, "DRILL");
                shown.SetValue("U_LineNum", 0, 1);
                resources.SetValue("LineId", 0, "1");
                resources.SetValue("U_RscCode", 0, "DRILL");

                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "rtgRscGrd", "OcrCodeDS", "0" } });
                Gui.Form selection = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DistrRule", selection.TypeEx);
                run.Invoke(null, new object[] { application, "choose", new List<string> { selection.UniqueID, "3", "Col02", "1", "CC1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });

                Assert.Equal("CC1", resources.GetValue("U_OcrCode", 0).Trim());
                Assert.Equal("DRILL", resources.GetValue("U_RscCode", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
