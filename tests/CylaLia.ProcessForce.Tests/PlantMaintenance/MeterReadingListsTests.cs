// The meter reading screen's lists (MeterReadingEventHandler.9): the item list offers the items with a meter
// of their own (not inherited), the physical meter list the physical meters connected to the item's meter of
// the reading's type; a checkpoint picked gives the reading its order template's status and priority.
using System.Collections.Generic;
using System.Linq;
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
    public class MeterReadingListsTests
    {
        [Fact]
        public void TheListsOfferTheItemsOwnMetersAndTheirPhysicalMeters()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mrlists", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.MeterReading", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority", "Configuration");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // MI1 and MI2 are the items; PH1 and PH2 serve as physical meters.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('MI1', 'MI1'), ('MI2', 'MI2'), ('PH1', 'PH1'), ('PH2', 'PH2')");
            // MI1 has two meter lines of its own, RUNH on PH1 and KM on PH2; MI2's only line is
            // inherited, so the item list leaves MI2 out.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\", \"U_Inherited\", \"U_PhysicalMICode\") VALUES " +
                "('MI1', 1, 'RUNH', 'N', 'PH1'), ('MI1', 2, 'KM', 'N', 'PH2'), ('MI2', 1, 'RUNH', 'Y', '')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MeterRead").LoadForm();
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMRD");
                // Choosing a code the list does not offer leaves the header field empty: MI2 is
                // refused, then MI1 is taken.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI2" } });
                Assert.Equal("", header.GetValue("U_MICode", 0).Trim());
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI1" } });
                Assert.Equal("MI1", header.GetValue("U_MICode", 0).Trim());

                // The meter type is written straight into the data source, so the physical meter
                // list filters on RUNH: PH2 sits on MI1's KM line and is refused, PH1 on its RUNH
                // line is taken.
                header.SetValue("U_MeterType", 0, "RUNH");
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "PhsMiCodeTbx", "PH2" } });
                Assert.Equal("", header.GetValue("U_PhysicalMICode", 0).Trim());
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "PhsMiCodeTbx", "PH1" } });
                Assert.Equal("PH1", header.GetValue("U_PhysicalMICode", 0).Trim());
            }
            finally
            {
                // Disconnects the Company even when an assertion above fails.
                company.Disconnect();
            }
        }

        [Fact]
        public void ACheckpointPickedGivesItsOrderStatusAndPriority()
        {
            // A database of its own with the meter reading and template checkpoint objects.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mrcheck", "PlantMaintenance.MeterReading", "PlantMaintenance.TemplateCheckpoint", "Configuration");
            // Checkpoint CP1 carries main order status ST and priority H, the values the pick is
            // expected to copy onto the reading.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OTCH\" (\"Code\", \"Name\", \"DocEntry\", \"U_CheckScope\", \"U_RequiredEntry\", \"U_MainOrderStatus\", \"U_MainOrderPriority\") " +
                "VALUES ('CP1', 'CP1', 1, 'MO', 'Y', 'ST', 'H')");
            // ClientUser drives the screen through Open, Do and Form instead of invoking
            // Commands.Run directly.
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_MeterRead");
            user.Do("choose", form, "CheckCodeTbx", "CP1");

            Gui.DBDataSource header = user.Form("DORBEFEN_MeterRead").DataSources.DBDataSources.Item("@DORBEFEN_OMRD");
            // Joins the three header fields so one check covers checkpoint, status and priority.
            Assert.Equal("CP1 ST H", string.Join(" ", new[] { "U_CheckCode", "U_MainOrderStatus", "U_MainOrderPriority" }.Select(f => header.GetValue(f, 0).Trim())));
            company.Disconnect();
        }
    }
}
