// The client's purchase order screen (form type 142): a right click on a line of its item matrix,
// with the order saved (OK mode), offers the add-on's "show MRP relation map" entry while the
// context menu is up, remembers the line for the click handler, and takes the entry away after.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class PurchaseOrderRelationMapEntryTests
    {
        private const string PurchaseOrderXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"PO142\" FormType=\"142\" title=\"Purchase Order\" mode=\"1\">" +
            "<items><action type=\"add\">" +
            "<item uid=\"38\" type=\"127\" left=\"5\" top=\"100\" width=\"400\" height=\"100\">" +
            "<specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\" title=\"Item No.\" editable=\"1\"/>" +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void ARightClickOnAnOrderLineOffersTheRelationMapAndRemembersTheLine()
        {
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            string xml = PurchaseOrderXml;
            application.LoadBatchActions(ref xml);
            bool offeredWhileUp = false;
            application.RightClickEvent += (ref ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction)
                    offeredWhileUp = application.Menus.Item("1280").SubMenus.Exists("shwMRLM");
            };

            // The user's right click on line 2 of the item matrix ("rclick PO142 38 1 2").
            typeof(Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { "PO142", "38", "1", "2" } });

            Assert.True(offeredWhileUp);
            Assert.Equal(2, CylaLia.ProcessForce.UI.Events.SAP.PurchaseOrder.PurchaseOrderContextMenuInitializer.RowNo);
            // The user's next action closes the menu.
            typeof(Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "forms", new List<string>() });
            Assert.False(application.Menus.Item("1280").SubMenus.Exists("shwMRLM"));
        }
    }
}
