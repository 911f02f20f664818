// The PM schedule screen: a maintainable item picked in the header's list becomes the schedule's item,
// with its description, class and category.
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
    public class PMScheduleMaintainableItemPickTests
    {
        [Fact]
        public void TheItemPickedBecomesTheSchedulesItemWithItsClassAndCategory()
        {
            Company company = FreshDatabase.Make("sbo_test_s19s19pm_pmsmi", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\", \"U_MICategory\") VALUES ('PUMP1', 'PUMP1', 'Feed pump', 'PUMPS', 'CENTRIF')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "PUMP1" } });

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS");
            Assert.Equal("PUMP1", header.GetValue("U_MICode", 0).Trim());
            Assert.Equal("Feed pump", header.GetValue("U_MIName", 0).Trim());
            Assert.Equal("PUMPS", header.GetValue("U_MIClassCode", 0).Trim());
            Assert.Equal("CENTRIF", header.GetValue("U_MICategoryCode", 0).Trim());
        }
    }
}
