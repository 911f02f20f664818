// The teams screen: the chargehand list offers only employees with a last name, and the one picked
// becomes the team's chargehand.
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

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// Seeds employee 1 with a last name and employee 2 with a NULL one, then picks each in the
    /// chargehand box of the teams screen (menu DORBEFEN_19) and reads U_TeamChargehandId from the
    /// team's header.
    /// </summary>
    public class TeamChargehandPickTests
    {
        [Fact]
        public void OnlyAnEmployeeWithALastNameCanBePickedAsChargehand()
        {
            Company company = FreshDatabase.Make("sbo_test_resources_team", "Teams");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (1, 'Ann', 'Smith'), (2, 'Bob', NULL)");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_19").LoadForm();
                Gui.DBDataSource team = form.DataSources.DBDataSources.Item("@DORBEFEN_OTEM");
                // Employee 2 has no last name, so the id must stay unset. Prefixing '0' lets
                // int.Parse accept an empty value: '' becomes '0' and '0' becomes '00', and both
                // parse to 0.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "chhFulBox", "2" } });
                Assert.Equal(0, int.Parse("0" + team.GetValue("U_TeamChargehandId", 0).Trim()));
                // Employee 1 has a last name, so this pick must store its empID, '1'.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "chhFulBox", "1" } });
                Assert.Equal("1", team.GetValue("U_TeamChargehandId", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
