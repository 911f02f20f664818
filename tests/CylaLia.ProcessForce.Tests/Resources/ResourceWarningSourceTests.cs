using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// The resource screen's warning source, opened behind the licence check on a database of its own
    /// that holds 001's resource tables: ticking the warning's SQL query check box drops the warning
    /// table and field and their SQL variable, and of the three only the query stays editable.
    /// </summary>
    public class ResourceWarningSourceTests
    {
        const string DatabaseName = "sbo_test_bom_rsc";

        [Fact]
        public void TickingTheWarningSqlQueryDropsItsTableFieldAndVariable()
        {
            FreshDatabase.Make(DatabaseName, "Resources");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC");
                header.SetValue("U_WarningTable", 0, "OMOR");
                header.SetValue("U_WarningField", 0, "U_Color");
                header.SetValue("U_WarningSqlVariable", 0, "@OMOR.U_Color");
                header.SetValue("U_IsWarnSqlEnabled", 0, "N");

                Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
                actions.GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { form, form.Items.Item("SqlQryCbx"), "Y" });

                Assert.Equal("Y", header.GetValue("U_IsWarnSqlEnabled", 0).Trim());
                Assert.Equal(string.Empty, header.GetValue("U_WarningTable", 0).Trim());
                Assert.Equal(string.Empty, header.GetValue("U_WarningField", 0).Trim());
                Assert.Equal(string.Empty, header.GetValue("U_WarningSqlVariable", 0).Trim());
                Assert.False(form.Items.Item("WrnTabCmb").Enabled);
                Assert.False(form.Items.Item("WrnFldTbx").Enabled);
                Assert.True(form.Items.Item("WrnSQrTbx").Enabled);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
