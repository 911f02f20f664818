// The client's users (20700), warehouses (62), equipment card (60150) and procurement wizard (540010007) screens:
// on load, their handlers add the add-on's controls from the form update files under UI/Forms/SAP (goods issue, 720,
// and delivery, 140, get none and stay open); the equipment card's Add menu then empties the add-on's main item fields.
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
        [InlineData("20700", "<item uid=\"8\" type=\"8\"/><item uid=\"18\" type=\"113\"/><item uid=\"1320000001\" type=\"8\"/>", "stdProCbx")]
        [InlineData("62", "<item uid=\"42\" type=\"8\"/><item uid=\"41\" type=\"16\"/>", "rLeadTimE")]
        [InlineData("60150", EquipmentCardItems, "AppTypeCmb")]
        [InlineData("540010007", "<item uid=\"540000019\" type=\"127\"/>", "HeaderSeries")]
        public void TheScreenOpensWithTheAddOnsControls(string formType, string clientItems, string addOnItem)
        {
            Gui.Application application = Open("SX" + formType, formType, clientItems, out List<string> messages);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(addOnItem, application.Forms.Item("SX" + formType).Items.Item(addOnItem).UniqueID);
        }

        private const string RevisionColumn = "<specific><columns><action type=\"add\"><column uid=\"U_Revision\" type=\"16\"/><column uid=\"U_RevisionName\" type=\"16\"/><column uid=\"U_DocNum\" type=\"16\"/><column uid=\"U_DocEntry\" type=\"16\"/><column uid=\"U_ItemType\" type=\"16\"/><column uid=\"U_LineNum\" type=\"16\"/></action></columns></specific>";

        // Their load handlers look up none of the added items: the screen stays open (a failed update closes it).
        [Theory]
        [InlineData("720", "<item uid=\"13\" type=\"127\">" + RevisionColumn + "</item>")]
        [InlineData("140", "<item uid=\"38\" type=\"127\">" + RevisionColumn + "</item>")]
        public void TheScreenStaysOpenAfterItsUpdate(string formType, string clientItems)
        {
            Gui.Application application = Open("SXO" + formType, formType, clientItems, out List<string> messages);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(formType, application.Forms.Item("SXO" + formType).TypeEx);
        }

        private const string EquipmentCardItems = "<item uid=\"4\" type=\"8\"/><item uid=\"44\" type=\"8\"/><item uid=\"163\" type=\"8\"/><item uid=\"171\" type=\"16\"/><item uid=\"164\" type=\"8\"/><item uid=\"172\" type=\"113\"/>";

        [Fact]
        public void TheEquipmentCardsAddMenuEmptiesTheMainItemFields()
        {
            Gui.Application application = Open("SXEQADD", "60150", EquipmentCardItems, out _);
            Gui.Form card = application.Forms.Item("SXEQADD");
            card.DataSources.UserDataSources.Item("MICode").ValueEx = "I1";
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            run.Invoke(null, new object[] { application, "menu", new List<string> { "1282", "SXEQADD" } });

            Assert.Equal("", ((Gui.EditText)card.Items.Item("MiCodeTbx").Specific).Value);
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
