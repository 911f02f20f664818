// The client's master data screens as the stand-in client opens them from its menu and saves them through the DI
// stand-in: an item added on Item Master Data (menu 3073) gets its item details with the first revision, and an
// update with a preferred vendor puts the vendor among its preferred vendors; a warehouse added (menu 11265) makes
// the items' inventory lines for it; a new employee added on Employee Master Data (menu 3590) gets its calendar, on
// which its right-click entry opens the calendar view, and a login another employee has is refused with an error.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Each test opens a screen by its menu entry, fills items with ClientUser.Do, presses button 1
    /// to save, and then checks the add-on's tables with ClientUser.Rows. Two of the tests also
    /// collect status bar messages to check errors. Every test works on a database of its own, made
    /// with the add-on objects its screen needs.
    /// </summary>
    public class MasterDataScreensTests
    {
        [Fact]
        public void AnItemAddedOnItemMasterDataGetsItsItemDetailsAndItsPreferredVendorOnUpdate()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_imd", new[] { "OITM", "OITB", "OITW" }, "ItemDetails", "Configuration", "PreferredVendors", "BillOfMaterials");
            // The configuration's revision code R00 and name First are what a new item's first
            // revision line should carry. V1 is made a supplier so it can be set as the preferred
            // vendor.
            ClientUser.Rows(company, "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_RevCode\" = 'R00', \"U_RevName\" = 'First'; INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('V1', 'S')");
            var user = new ClientUser();

            user.Do("menu", "3073");
            // Menu 1282 puts the screen in add mode, so pressing 1 adds CAKE.
            user.Do("menu", "1282");
            user.Do("set", "150", "5", "CAKE");
            user.Do("press", "150", "1");
            // The single joined row shows the item details header for CAKE and its one revision
            // line, R00 First, marked as the default.
            Assert.Equal("CAKE R00 First Y", ClientUser.Rows(company, "SELECT T0.\"U_ItemCode\", T1.\"U_Code\", T1.\"U_Description\", T1.\"U_Default\" " +
                "FROM \"@DORBEFEN_OIDT\" T0 JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\""));

            user.Do("menu", "1281");
            user.Do("set", "150", "5", "CAKE");
            user.Do("press", "150", "1");
            // Item 16 is the item's preferred vendor, set on the found CAKE before the update.
            user.Do("set", "150", "16", "V1");
            user.Do("press", "150", "1");
            // CAKE had no preferred vendors before, so V1 becomes its only line and the default,
            // while OITM keeps V1 as its card code. The two queries are joined with " | " to
            // compare them in one assertion.
            Assert.Equal("CAKE V1 | V1 Y", ClientUser.Rows(company, "SELECT \"ItemCode\", \"CardCode\" FROM \"OITM\"") + " | " +
                ClientUser.Rows(company, "SELECT \"U_VendorCode\", \"U_IsDefault\" FROM \"@DORBEFEN_PVR1\""));
            company.Disconnect();
        }

        [Fact]
        public void AWarehouseAddedMakesTheItemsInventoryLinesForIt()
        {
            // Only the item details object is needed here, so the plain Make is used without extra
            // user fields.
            Company company = FreshDatabase.Make("sbo_test_clientscreens_whsadd", "ItemDetails");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\") VALUES ('A1', 1, 'R1')");
            var user = new ClientUser();

            user.Do("menu", "11265");
            user.Do("set", "62", "5", "W2");
            user.Do("press", "62", "1");

            // A1 has one revision, R1, so adding warehouse W2 on form 62 yields exactly one
            // inventory line, R1 W2.
            Assert.Equal("R1 W2", ClientUser.Rows(company, "SELECT \"U_RevisionCode\", \"U_WhsCode\" FROM \"@DORBEFEN_IDT13\" WHERE \"Code\" = 'A1'"));
            company.Disconnect();
        }

        [Fact]
        public void ANewEmployeeGetsItsCalendarWhichTheCalendarViewOpensOn()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_emp", new[] { "OHEM" }, "Calendars", "Resources");
            var user = new ClientUser();
            var messages = new List<string>();
            // Here only the message text is kept, so the check below looks for "Error" anywhere in
            // it.
            user.Application.StatusBarEvent += (text, type) => messages.Add(text);

            user.Do("menu", "3590");
            user.Do("menu", "1282");
            user.Do("set", "60100", "37", "Ann");
            user.Do("press", "60100", "1");
            // Menu 1291 brings back the employee just added, so the right click on item 38 and the
            // calendar entry act on a saved employee.
            user.Do("menu", "1291");
            user.Do("rclick", "60100", "38");
            user.Do("menu", "EmpCalVw");

            // Ann is the first employee in a fresh database, so her empID is 1. The join shows her
            // calendar row points to that employee.
            Assert.Equal("1", ClientUser.Rows(company, "SELECT T1.\"U_EmployeeId\" FROM \"OHEM\" T0 JOIN \"@DORBEFEN_OECL\" T1 ON T1.\"U_EmployeeId\" = T0.\"empID\""));
            Assert.Equal("1", user.Form("DORBEFEN_EmpCalView").DataSources.UserDataSources.Item("EmpId").ValueEx);
            Assert.DoesNotContain(messages, m => m.Contains("Error"));
            company.Disconnect();
        }

        [Fact]
        public void ALoginAnotherEmployeeHasIsRefusedWithAnError()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_login", new[] { "OHEM" }, "Calendars", "Resources");
            var user = new ClientUser();
            var messages = new List<string>();
            // Each message is stored with its type in front, so the assertion can match
            // "smt_Error" together with the message key.
            user.Application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            user.Do("menu", "3590");
            user.Do("menu", "1282");
            foreach (string name in new[] { "John", "Anna" })
            {
                user.Do("set", "60100", "37", name);
                user.Do("press", "60100", "3");
                user.Do("set", "60100", "loginEdit", "JSMITH");
                // The same login JSMITH is given to both names. John's add succeeds and Anna's is
                // refused as a duplicate.
                user.Do("press", "60100", "1");
            }
            // Closing the form drops Anna's unsaved entry, so only John remains in OHEM.
            user.Form("60100").Close();

            Assert.Equal("John", ClientUser.Rows(company, "SELECT \"firstName\" FROM \"OHEM\""));
            Assert.Contains("smt_Error DORBEFEN_EmployeePDCLoginMustBeUnique", messages);
            company.Disconnect();
        }
    }
}
