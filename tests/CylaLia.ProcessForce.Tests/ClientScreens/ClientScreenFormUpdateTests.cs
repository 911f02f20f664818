// The client's users defaults (153), users (20700), warehouses (62) and document settings (228) screens:
// on load, their handlers add the add-on's controls from the form update files under UI/Forms/SAP.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ClientScreenFormUpdateTests
    {
        private static string Screen(string uid, string type, string items) =>
            "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"" + type + "\">" +
            "<items><action type=\"add\">" + items + "</action></items></form></action></forms></Application>";

        [Theory]
        // The client's own items the add-on's items are placed by, and the add-on item to find.
        [InlineData("153", "<item uid=\"39\" type=\"8\"/><item uid=\"36\" type=\"113\"/><item uid=\"91\" type=\"8\" top=\"200\" height=\"14\"/>", "stdProCbx")]
        [InlineData("20700", "<item uid=\"8\" type=\"8\"/><item uid=\"18\" type=\"113\"/><item uid=\"1320000001\" type=\"8\"/>", "stdProCbx")]
        [InlineData("62", "<item uid=\"42\" type=\"8\"/><item uid=\"41\" type=\"16\"/>", "rLeadTimE")]
        [InlineData("228", "<item uid=\"6\" type=\"113\"/><item uid=\"30\" type=\"8\"/><item uid=\"234000059\" type=\"121\"/><item uid=\"40\" type=\"8\"/><item uid=\"111\" type=\"16\"/>", "MatPhMO")]
        public void TheScreenOpensWithTheAddOnsControls(string formType, string clientItems, string addOnItem)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            string uid = "S16SX" + formType;
            string xml = Screen(uid, formType, clientItems);
            application.LoadBatchActions(ref xml);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(addOnItem, application.Forms.Item(uid).Items.Item(addOnItem).UniqueID);
        }
    }
}
