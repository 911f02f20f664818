// The event framework as the add-on's start runs it: Register finds the add-on's [EnableEvent]
// handler classes and the client's events on a form reach the handler of that form type.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.CoreUI
{
    public class EventRegistrationTests
    {
        /// <summary>
        /// Batch-action XML that adds form F60268 of type 60268 with one button, item 2. Loading it
        /// gives the test a form of the type the filter handler is registered for.
        /// </summary>
        private const string FilterWindowXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"F60268\" FormType=\"60268\" title=\"Filter Table\" mode=\"2\">" +
            "<items><action type=\"add\">" +
            "<item uid=\"2\" type=\"4\" left=\"5\" top=\"100\" width=\"65\" height=\"19\"><specific caption=\"Filter\"/></item>" +
            "</action></items></form></action></forms></Application>";

        /// <summary>
        /// Connects, stores the application in ConnectionHolder, loads the UI assembly so Register
        /// can find its handler classes, and registers item events. Each test calls it before
        /// anything else.
        /// </summary>
        private static Application Start()
        {
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        [Fact]
        public void ThePressOfFilterOnTheFilterWindowReachesItsHandler()
        {
            Application application = Start();

            // GetProperEvent returns the handler instance registered for form type 60268. The test
            // keeps it to read its state after the click.
            object handler = ItemEventRegister.GetProperEvent("60268");
            Assert.NotNull(handler);
            Assert.Equal("CylaLia.ProcessForce.UI.Events.SAP.FilterTableWindow.FilterTableWindowEventHandler", handler.GetType().FullName);

            string xml = FilterWindowXml;
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item("F60268");
            // The form is put into update mode before the button is clicked.
            form.Mode = BoFormMode.fm_UPDATE_MODE;
            form.Items.Item("2").Click();

            // The handler is typed as object here, so FilteringDone is read by reflection. True
            // means the click reached this same instance.
            Assert.True((bool)handler.GetType().GetProperty("FilteringDone").GetValue(handler));
        }
    
        [Fact]
        public void TheCapacityCalendarMenuOpensNoFormWithoutALicence()
        {
            Application application = Start();
            // The entry DORBEFEN_22 is added under father 4352 for this test only, so
            // ActivateMenuItem has an entry to fire.
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"DORBEFEN_22\" FatherUID=\"4352\" String=\"Capacity Calendar\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            List<string> messages = new List<string>();
            // Status bar texts are collected so the licence message can be checked. The form count
            // is taken before activation to show that no form was added.
            application.StatusBarEvent += (text, type) => messages.Add(text);
            int openForms = application.Forms.Count;

            application.ActivateMenuItem("DORBEFEN_22");

            Assert.Equal(openForms, application.Forms.Count);
            Assert.Contains(messages, m => m.Contains("licence"));
        }
    }
}
