// The client's item groups screen (form type 63): ticking the box that inherits the expiry settings
// makes the group's own expiry fields read-only; unticking it lets the user edit them again.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemGroupInheritBoxTests
    {
        private const string ItemGroupXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"IG63s16imdInh\" FormType=\"63\" title=\"Item Groups\" mode=\"1\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OITB\"/></action></dbdatasources>" +
            "<userdatasources><action type=\"add\"><datasource uid=\"U_InspDays\" type=\"9\" size=\"10\"/></action></userdatasources></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"HierCbx\" type=\"121\" left=\"5\" top=\"10\" width=\"100\" height=\"15\"/>" +
            "<item uid=\"ExpDateCbx\" type=\"121\" left=\"5\" top=\"30\" width=\"100\" height=\"15\"/>" +
            "<item uid=\"wpexEdt\" type=\"16\" left=\"5\" top=\"50\" width=\"100\" height=\"15\"/>" +
            "</action></items></form></action></forms></Application>";

        // U_InspDays: the screen already holds the add-on's controls (its form updater ran on an earlier load).
        [Fact]
        public void TheInheritBoxLocksAndFreesTheOwnExpiryFields()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_iginh", new[] { "OITB" });
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = ItemGroupXml;
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item("IG63s16imdInh");
            form.DataSources.DBDataSources.Item("OITB").InsertRecord(0);
            MethodInfo run = typeof(Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            run.Invoke(null, new object[] { application, "set", new List<string> { "IG63s16imdInh", "HierCbx", "Y" } });
            Assert.False(form.Items.Item("ExpDateCbx").Enabled);
            Assert.False(form.Items.Item("wpexEdt").Enabled);

            run.Invoke(null, new object[] { application, "set", new List<string> { "IG63s16imdInh", "HierCbx", "N" } });
            Assert.True(form.Items.Item("ExpDateCbx").Enabled);
            Assert.True(form.Items.Item("wpexEdt").Enabled);
        }
    }
}
