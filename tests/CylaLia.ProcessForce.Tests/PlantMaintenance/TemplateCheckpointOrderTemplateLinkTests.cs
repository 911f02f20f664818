// The template checkpoint screen's item handler: the link of the checkpoint's maintenance order template
// asks for the order template screen's menu entry (which passes the licence check first, refused by the
// stand-in licence server) once a template is set, and for nothing while it is empty.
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
    public class TemplateCheckpointOrderTemplateLinkTests
    {
        [Fact]
        public void TheOrderTemplateLinkAsksForTheOrderTemplateScreenOnlyWhenATemplateIsSet()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_tchmo", "PlantMaintenance.TemplateCheckpoint");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_MainOrdTemp\" FatherUID=\"4352\" String=\"Maintenance Order Templates\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int asked = 0;
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_MainOrdTemp")
                    asked++;
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
            application.ActivateMenuItem("1282");
            form.Items.Item("TempMOLnk").Click();
            Assert.Equal(0, asked);

            form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH").SetValue("U_TemplateMainOrder", 0, "MOT1");
            form.Items.Item("TempMOLnk").Click();
            Assert.Equal(1, asked);
        }
    }
}
