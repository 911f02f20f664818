// The add-on's fields on the client's screens, bound to the fields 001 adds to the screens' tables: what a user types
// on Business Partner Master Data, Warehouses, Item Master Data, Users and Document Settings is saved into OCRD, OWHS,
// OITM, OUSR and OADP and shown again by Find (Document Settings: when it opens again); a wrong lead time is refused, and
// OK does not save it.
using System.Linq;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Each test builds its own database with the user fields of the listed tables and drives the
    /// client through ClientUser.Do steps, checking both what the screen shows and what the table
    /// holds.
    /// </summary>
    public class AddOnFieldsOnClientScreensTests
    {
        /// <summary>The values the items of the newest form of the type show, joined by spaces (a check box as Y or N).</summary>
        private static string Shown(ClientUser user, string type, params string[] items) =>
            string.Join(" ", items.Select(i => user.Form(type).Items.Item(i).Specific).Select(s => s is Gui.CheckBox c ? (c.Checked ? "Y" : "N") : (string)s.Value));

        [Fact]
        public void AWrongLeadTimeOnTheSecondAddressRowIsRefused()
        {
            // A database of its own, so an empty OCRD below can only mean nothing was saved.
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_bprows", new[] { "OCRD", "CRD1" }, "Configuration");
            var user = new ClientUser();

            user.Do("menu", "2561");
            user.Do("menu", "1282");
            user.Do("set", "134", "5", "C1");
            // Rows 1 and 2 of item 178 are filled after the two 1292 activations; row 1 gets a
            // valid lead time, row 2 the text xyz.
            user.Do("rclick", "134", "178");
            user.Do("menu", "1292");
            user.Do("menu", "1292");
            user.Do("cell", "134", "178", "U_ILeadTime", "1", "1:0:0");
            user.Do("cell", "134", "178", "U_ILeadTime", "2", "xyz");
            user.Do("press", "134", "1");
            // An empty result means no partner reached OCRD: the value in row 2 stops OK from
            // saving.
            Assert.Equal("", ClientUser.Rows(company, "SELECT \"CardCode\" FROM \"OCRD\""));
            company.Disconnect();
        }

        [Fact]
        public void TheAddOnsFieldsAreSavedAndFoundAgain()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_addonfields", new[] { "OCRD", "OWHS", "OITM", "OITW", "OUSR", "OADP" }, "ItemDetails", "Configuration");
            ClientUser.Rows(company, "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_RevCode\" = 'R00', \"U_RevName\" = 'First'");
            var user = new ClientUser();

            user.Do("menu", "2561");
            user.Do("menu", "1282");
            // Each pair is an item UID and the text typed into it on form type 134, whose values
            // are checked in OCRD.
            foreach (var (item, value) in new[] { ("5", "V1"), ("40", "S"), ("DelTimeE", "1030"), ("iLeadTimE", "2:0:0"), ("rLeadTimE", "4:00"), ("QcQualTbx", "Q1") })
                user.Do("set", "134", item, value);
            user.Do("press", "134", "1");
            // The same code typed and item 1 pressed again bring the saved record back, so Shown
            // reads the found values.
            user.Do("menu", "1281");
            user.Do("set", "134", "5", "V1");
            user.Do("press", "134", "1");
            Assert.Equal("1030 2:0:0 4:00 Q1", Shown(user, "134", "DelTimeE", "iLeadTimE", "rLeadTimE", "QcQualTbx"));
            // The expected string holds the four columns joined by spaces, in the order of the
            // SELECT.
            Assert.Equal("1030 2:0:0 4:00 Q1", ClientUser.Rows(company, "SELECT \"U_DelTimeSlot\", \"U_ILeadTime\", \"U_RLeadTime\", \"U_QCQualCode\" FROM \"OCRD\""));

            user.Do("menu", "11265");
            foreach (var (item, value) in new[] { ("5", "W1"), ("iLeadTimE", "1:0:0"), ("rLeadTimE", "2:30") })
                user.Do("set", "62", item, value);
            user.Do("press", "62", "1");
            user.Do("menu", "1281");
            user.Do("set", "62", "5", "W1");
            user.Do("press", "62", "1");
            Assert.Equal("1:0:0 2:30", Shown(user, "62", "iLeadTimE", "rLeadTimE"));
            Assert.Equal("1:0:0 2:30", ClientUser.Rows(company, "SELECT \"U_ILeadTime\", \"U_RLeadTime\" FROM \"OWHS\""));
            string status = null;
            // The handler keeps the last status bar text, so the assertion sees what typing abc
            // raised.
            Gui.StatusBarEventHandler shown = (text, type) => status = text;
            user.Application.StatusBarEvent += shown;
            user.Do("set", "62", "iLeadTimE", "abc");
            user.Application.StatusBarEvent -= shown;
            Assert.Equal("DORBEFEN_InternalLeadTimeNotValid", status);
            // The refused value keeps the cursor: OK saves nothing.
            user.Do("press", "62", "1");
            Assert.Equal("1:0:0", ClientUser.Rows(company, "SELECT \"U_ILeadTime\" FROM \"OWHS\""));

            user.Do("menu", "3073");
            user.Do("menu", "1282");
            foreach (var (item, value) in new[] { ("5", "CAKE"), ("iLeadTimE", "1:2:0"), ("MaxOQtTbx", "50"), ("inlvdts", "Y"), ("preqts", "Y"), ("PckSizeTbx", "6") })
                user.Do("set", "150", item, value);
            user.Do("press", "150", "1");
            user.Do("menu", "1281");
            user.Do("set", "150", "5", "CAKE");
            user.Do("press", "150", "1");
            // shtrcts was never typed, yet is expected to show Y, as U_ShortageTracking is below.
            Assert.Equal("1:2:0 50 Y Y Y 6", Shown(user, "150", "iLeadTimE", "MaxOQtTbx", "inlvdts", "shtrcts", "preqts", "PckSizeTbx"));
            // The part after the bar expects the lead time and maximum quantity in @DORBEFEN_IDT1
            // as well.
            Assert.Equal("1:2:0 50 Y Y Y 6 | 1:2:0 50", ClientUser.Rows(company, "SELECT \"U_ILeadTime\", \"U_MaxOrdrQty\", \"U_InvLevFromItmDts\", \"U_ShortageTracking\", \"U_ProductionEquipment\", \"U_PackSize\" FROM \"OITM\"") +
                " | " + ClientUser.Rows(company, "SELECT \"U_ILeadTime\", \"U_MaxOrderQty\" FROM \"@DORBEFEN_IDT1\""));

            user.Do("menu", "8451");
            foreach (var (item, value) in new[] { ("8", "ann"), ("18", "Ann"), ("stdProCbx", "Y") })
                user.Do("set", "20700", item, value);
            user.Do("press", "20700", "1");
            user.Do("menu", "1281");
            user.Do("set", "20700", "8", "ann");
            user.Do("press", "20700", "1");
            Assert.Equal("Y", Shown(user, "20700", "stdProCbx"));
            // Filtered on the code typed into item 8, so only that user's row is read.
            Assert.Equal("Y", ClientUser.Rows(company, "SELECT \"U_StdProd\" FROM \"OUSR\" WHERE \"USER_CODE\" = 'ann'"));

            user.Do("menu", "DOCUMENT_SETTINGS");
            foreach (var (item, value) in new[] { ("6", "17"), ("iLeadTimE", "1:2:3"), ("rLeadTimE", "3:15"), ("ValRevRDR", "Y") })
                user.Do("set", "228", item, value);
            // Document Settings is checked by reopening: after items 1 and 2 are pressed, the menu
            // opens it again and Shown reads the reloaded values.
            user.Do("press", "228", "1");
            user.Do("press", "228", "2");
            user.Do("menu", "DOCUMENT_SETTINGS");
            // AprRDRMO was not typed and is expected as N, both on screen and in OADP.
            Assert.Equal("1:2:3 3:15 Y N", Shown(user, "228", "iLeadTimE", "rLeadTimE", "ValRevRDR", "AprRDRMO"));
            Assert.Equal("1:2:3 3:15 Y N", ClientUser.Rows(company, "SELECT \"U_ILeadTime\", \"U_RLeadTime\", \"U_ValRevRDR\", \"U_AprRDRMO\" FROM \"OADP\""));
            company.Disconnect();
        }
    }
}
