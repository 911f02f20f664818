// The meter reading screen: a closed reading browsed to is shown locked (its data handler's load).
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
    public class MeterReadingLoadTests
    {
        [Fact]
        public void AClosedReadingIsShownLocked()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mrload", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_Status\") VALUES (1, 1, 'PUMP1', 'CL')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MeterRead").LoadForm();
            // On a freshly loaded form the status combo is enabled.
            Assert.True(form.Items.Item("StatusCmb").Enabled);
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Menu 1290 on this form browses to the only stored reading.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1290", form.UniqueID } });

            Assert.Equal("CL", form.DataSources.DBDataSources.Item("@DORBEFEN_OMRD").GetValue("U_Status", 0).Trim());
            // After the closed reading is loaded, both the status combo and the lines matrix are
            // disabled.
            Assert.False(form.Items.Item("StatusCmb").Enabled);
            Assert.False(form.Items.Item("DORBEFEN_MRD1").Enabled);
        }
    }
}
