// The operation time recording screen (menu DORBEFEN_86, form type DORBEFEN_OperTimeRec, its form XML)
// on a database of its own with 001's time recording object: it opens in add mode with the default
// series and its next number, and switches to find mode and back.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsScreenTests
    {
        [Fact]
        public void TheScreenOpensInAddModeWithTheDefaultSeriesAndSwitchesToFind()
        {
            FreshDatabase.Make("sbo_test_mo_otr_screen", "OperationTimeRecordings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();

            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR");
            Assert.NotEqual("", header.GetValue("Series", 0).Trim());
            Assert.Equal("1", header.GetValue("DocNum", 0).Trim());
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
        }
    }
}
