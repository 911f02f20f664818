// The inspection reading screen: it opens with the order statuses to choose from, and a closed reading
// browsed to is shown locked (its data handler's load).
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
    public class InspectionReadingScreenTests
    {
        [Fact]
        public void TheScreenOpensAndAClosedReadingIsShownLocked()
        {
            // Only one reading exists, DocEntry 1 on item PUMP1 with status CL, so the menu
            // command further down can only land on it.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_irscreen", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OIRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_Status\") VALUES (1, 1, 'PUMP1', 'CL')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspRead").LoadForm();
            // The order status combo's valid values are present once the form loads. The check
            // looks only for WR among them, by index from 0 to Count - 1.
            var statuses = ((Gui.ComboBox)form.Items.Item("MoStsCmb").Specific).ValidValues;
            Assert.Contains(System.Linq.Enumerable.Range(0, statuses.Count), i => statuses.Item(i).Value == "WR");
            // On a freshly loaded form, before any record is shown, the status combo is open for
            // editing.
            Assert.True(form.Items.Item("StatusCmb").Enabled);
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The menu command takes menu id 1290 and the form's UniqueID. Afterwards the header
            // data source holds the seeded reading, as the next assert confirms.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1290", form.UniqueID } });

            Assert.Equal("CL", form.DataSources.DBDataSources.Item("@DORBEFEN_OIRD").GetValue("U_Status", 0).Trim());
            // With U_Status CL loaded, the reading's status combo is disabled.
            Assert.False(form.Items.Item("StatusCmb").Enabled);
        }
    }
}
