// The operation time recording and adjustment screens (menus DORBEFEN_86, DORBEFEN_87) on a database
// with every table of 001 installed, as a new company has them: each opens in add mode with its first number.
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
    public class OperationTimeRecordingsAllTablesTests
    {
        [Fact]
        public void BothScreensOpenOnADatabaseWithEveryTable()
        {
            FreshDatabase.Make("sbo_test_s16otr2_all", "CylaLia.ProcessForce.Database.Tables");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            foreach (var menu in new[] { new[] { "DORBEFEN_86", "@DORBEFEN_OOTR" }, new[] { "DORBEFEN_87", "@DORBEFEN_OATR" } })
            {
                Gui.Form form = FormDispatcher.Dispatch(menu[0]).LoadForm();
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
                Assert.Equal("1", form.DataSources.DBDataSources.Item(menu[1]).GetValue("DocNum", 0).Trim());
                Assert.Equal(new string[0], messages.ToArray());
            }
        }
    }
}
