// The maintainable item screen in find mode: a code typed into the code box (its validate raised, as the
// client raises it in find mode too) finds the item, commissioned on another day than today: the box's
// after-validate writes no defaults into the search criteria there.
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
    public class MaintainableItemFindByCodeTests
    {
        [Fact]
        public void AnItemIsFoundByItsTypedCode()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_mi_findcode", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"DocEntry\", \"U_MIType\", \"U_CommissionDate\") VALUES ('PUMP1', 'PUMP1', 1, 'SM', '2025-03-01')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1281", form.UniqueID } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MiCodeTbx", "PUMP1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("SM", form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT").GetValue("U_MIType", 0).Trim());
        }
    }
}
