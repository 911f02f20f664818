using System;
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
    /// <summary>
    /// The downtime reasons screen (menu DORBEFEN_DTReason, form DORBEFEN_DTReasonCodes) on a database of
    /// its own with 001's downtime reason object, opened behind the licence check: the client's Find and
    /// Add menu entries put the cursor in its code field.
    /// </summary>
    public class DownTimeReasonScreenTests : IDisposable
    {
        readonly Company company;

        public DownTimeReasonScreenTests()
        {
            company = FreshDatabase.Make("sbo_test_pm_dtr", "DownTimeReason");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void FindAndAddPutTheCursorInTheCodeField()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DTReason").LoadForm();
            form.ActiveItem = "2";
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            Assert.Equal("CodBox", form.ActiveItem);

            form.ActiveItem = "2";
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal("CodBox", form.ActiveItem);
        }
    }
}
