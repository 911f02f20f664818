// The client's users (20700), warehouses (62), equipment card (60150) and procurement wizard (540010007) screens:
// on load, their handlers add the add-on's controls from the form update files under UI/Forms/SAP (goods issue, 720,
// and delivery, 140, get none and stay open); the equipment card's Add menu then empties the add-on's main item fields.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ClientScreenFormUpdateTests
    {
        // A database of their own (the procurement wizard's handler reads the order series from it).
        static ClientScreenFormUpdateTests() => FreshDatabase.Make("sbo_test_clientscreens_screens");

        // The stand-in client's own screens, from its menu: users (8451), warehouses (11265), equipment card (3591),
        // procurement wizard.
        [Theory]
        [InlineData("8451", "20700", "stdProCbx")]
        [InlineData("11265", "62", "rLeadTimE")]
        [InlineData("3591", "60150", "AppTypeCmb")]
        [InlineData("PROCUREMENT_WIZARD", "540010007", "HeaderSeries")]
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
    }
}
