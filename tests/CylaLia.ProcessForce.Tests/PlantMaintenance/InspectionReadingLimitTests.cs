// The inspection reading screen: a value typed for an aspect point of the reading's maintainable item is
// checked against the point's limits; beyond a maximum it takes that level's criticality and order template.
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
    public class InspectionReadingLimitTests
    {
        [Fact]
        public void AValueAboveTheCriticalMaximumTakesItsTemplate()
        {
            // PUMP1's TEMP point has three maximum levels, 60, 80 and 100, with the order
            // templates TPLP, TPLS and TPLX in the same order.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_irlimit", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_AspectPointId\", \"U_MaxPreventive\", \"U_MaxCritical\", \"U_MaxExtreme\", \"U_MaxPrevWO\", \"U_MaxStdWO\", \"U_MaxExtremeWO\") " +
                "VALUES ('PUMP1', 1, 'TEMP', 60, 80, 100, 'TPLP', 'TPLS', 'TPLX')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspRead").LoadForm();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The item, the point and the value are set in that order through Commands.Run, so the
            // value's check runs with the item and the point already in place.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MiCodeTbx", "PUMP1" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "AspPntTbx", "TEMP" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ValueTbx", "85" } });

            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIRD");
            // 85 is above the 80 critical maximum but not above the 100 extreme one, so the
            // critical level applies. The header takes that level's template, TPLS, not TPLP or
            // TPLX, with the criticality XS.
            Assert.Equal("XS", header.GetValue("U_Critical", 0).Trim());
            Assert.Equal("TPLS", header.GetValue("U_TemplateMainOrder", 0).Trim());
        }
    }
}
