// The client's item groups screen (form type 63): adding a group whose batch template is its own
// (not inherited) is refused while that template is empty, and goes on once it is filled.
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
    public class ItemGroupAddCheckTests
    {
        private const string ItemGroupXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"IG63s16imd\" FormType=\"63\" ObjectType=\"52\" title=\"Item Groups\" mode=\"3\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OITB\"/></action></dbdatasources>" +
            "<userdatasources><action type=\"add\"><datasource uid=\"U_InspDays\" type=\"9\" size=\"10\"/></action></userdatasources></datasources>" +
            "<items><action type=\"add\"><item uid=\"1\" type=\"4\" left=\"5\" top=\"200\" width=\"65\" height=\"19\"/></action></items>" +
            "</form></action></forms></Application>";

        // U_InspDays: the screen already holds the add-on's controls (its form updater ran on an earlier load).
        [Fact]
        public void AnOwnBatchTemplateMustBeFilledToAddTheGroup()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_igadd", new[] { "OITB" });
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = ItemGroupXml;
            application.LoadBatchActions(ref xml);
            int addsDone = 0;
            application.FormDataEvent += (ref BusinessObjectInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction && info.FormUID == "IG63s16imd") addsDone++;
            };
            DBDataSource oitb = application.Forms.Item("IG63s16imd").DataSources.DBDataSources.Item("OITB");
            oitb.SetValue("ItmsGrpNam", 0, "Raw");
            oitb.SetValue("U_Inherit", 0, "Y");
            oitb.SetValue("U_InheritSerial", 0, "Y");
            oitb.SetValue("U_InhCstTpFromGenSet", 0, "Y");
            oitb.SetValue("U_InheritBatch", 0, "N");
            MethodInfo run = typeof(Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            run.Invoke(null, new object[] { application, "press", new List<string> { "IG63s16imd", "1" } });
            Assert.Equal(0, addsDone);

            oitb.SetValue("U_BtchTmpl", 0, "BT1");
            run.Invoke(null, new object[] { application, "press", new List<string> { "IG63s16imd", "1" } });
            Assert.Equal(1, addsDone);
        }
    }
}
