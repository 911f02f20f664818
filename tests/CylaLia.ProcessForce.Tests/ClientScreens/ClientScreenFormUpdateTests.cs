// The client's users (20700), warehouses (62), equipment card (60150) and procurement wizard (540010007) screens:
// on load, their handlers add the add-on's controls from the form update files under UI/Forms/SAP (goods issue, 720,
// and delivery, 140, get none and stay open); the equipment card's Add menu then empties the add-on's main item fields.
// The screens the stand-in client has open from its menu; the others get a layout of their own here.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ClientScreenFormUpdateTests
    {
        // A database of their own (the procurement wizard's handler reads the order series from it).
        static ClientScreenFormUpdateTests() => FreshDatabase.Make("sbo_test_clientscreens_screens");

        private static string Screen(string uid, string type, string items) =>
            "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"" + type + "\">" +
            "<items><action type=\"add\">" + items + "</action></items></form></action></forms></Application>";

        [Theory]
        // The client's own items the add-on's items are placed by, and the add-on item to find.
        [InlineData("540010007", "<item uid=\"540000019\" type=\"127\"/>", "HeaderSeries")]
        public void TheScreenOpensWithTheAddOnsControls(string formType, string clientItems, string addOnItem)
        {
            Gui.Application application = Open("SX" + formType, formType, clientItems, out List<string> messages);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(addOnItem, application.Forms.Item("SX" + formType).Items.Item(addOnItem).UniqueID);
        }

        // The stand-in client's own screens, from its menu: users (8451), warehouses (11265), equipment card (3591).
        [Theory]
        [InlineData("8451", "20700", "stdProCbx")]
        [InlineData("11265", "62", "rLeadTimE")]
        [InlineData("3591", "60150", "AppTypeCmb")]
        public void TheClientsScreenOpensWithTheAddOnsControls(string menu, string formType, string addOnItem)
        {
            ClientUser user = OpenFromMenu(menu, out List<string> messages);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(addOnItem, user.Form(formType).Items.Item(addOnItem).UniqueID);
        }

        // Their load handlers look up none of the added items: the screen stays open (a failed update closes it).
        [Theory]
        [InlineData("3079", "720")]
        [InlineData("2051", "140")]
        public void TheScreenStaysOpenAfterItsUpdate(string menu, string formType)
        {
            ClientUser user = OpenFromMenu(menu, out List<string> messages);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.NotNull(user.Form(formType));
        }

        [Fact]
        public void TheEquipmentCardsAddMenuEmptiesTheMainItemFields()
        {
            ClientUser user = OpenFromMenu("3591", out _);
            Gui.Form card = user.Form("60150");
            card.DataSources.UserDataSources.Item("MICode").ValueEx = "I1";

            user.Do("menu", "1282", card.UniqueID);

            Assert.Equal("", ((Gui.EditText)card.Items.Item("MiCodeTbx").Specific).Value);
        }

        private static ClientUser OpenFromMenu(string menu, out List<string> messages)
        {
            var user = new ClientUser();
            var seen = new List<string>();
            user.Application.StatusBarEvent += (text, type) => seen.Add(type + " " + text);
            user.Do("menu", menu);
            messages = seen;
            return user;
        }

        private static Gui.Application Open(string uid, string formType, string clientItems, out List<string> messages)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var seen = new List<string>();
            application.StatusBarEvent += (text, type) => seen.Add(type + " " + text);
            string xml = Screen(uid, formType, clientItems);
            application.LoadBatchActions(ref xml);
            messages = seen;
            return application;
        }
    }
}
