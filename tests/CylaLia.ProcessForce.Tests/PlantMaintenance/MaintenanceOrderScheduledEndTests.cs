using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintenance order screen's item handler: a duration typed for the order sets its scheduled
    /// end from the scheduled start, a day at a time of the hours worked per day.
    /// </summary>
    public class MaintenanceOrderScheduledEndTests
    {
        [Fact]
        public void ATypedDurationSetsTheScheduledEnd()
        {
            FreshDatabase.Make("sbo_test_pm_moend", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            application.ActivateMenuItem("1282");
            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR");
            header.SetValue("U_SchStartDate", 0, "20261214");
            header.SetValue("U_SchStartTime", 0, "800");
            header.SetValue("U_HoursPerDay", 0, "28800");

            // The user types a duration of 10 hours.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MoDurTbx", "10" } });

            Assert.Equal("20261215", header.GetValue("U_SchEndDate", 0).Trim());
            Assert.Equal("1000", header.GetValue("U_SchEndTime", 0).Trim());
        }
    }
}
