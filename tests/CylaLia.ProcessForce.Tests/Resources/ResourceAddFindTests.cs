/*
 * Drives the resource screen on fresh databases built from the resource, calendar, accounting and
 * property objects. Each test opens the form through its menu dispatch, switches modes with menu
 * entries 1282 and 1281, and presses item 1 to add or find. It checks either the form's data
 * sources or the stored rows read back through ClientUser.Rows. ClientUser.Do sends user actions
 * by verb (set, choose, cell, rclick, menu) to the opened form.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// The resource screen (menu DORBEFEN_12) on a database of its own with 001's resource objects:
    /// a resource added there through its data handler is found again by its code; the times and property
    /// lines that find mode locked are open again on the found resource, and their changes are saved; a property
    /// line takes a condition type of its field's values and keeps it after a Find; a subcontractor is added with a
    /// count of 1.
    /// </summary>
    public class ResourceAddFindTests
    {
        [Fact]
        public void AResourceAddedOnItsScreenIsFoundAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_md_rsc", "Resources", "Calendars.ResourceCalendar", "ResourcesAccounting", "ResourcesProperty");
            // Seeds one resource property, key 3 with code SPEED, for the property line to pick by
            // key.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OPRR\" (\"Code\", \"Name\", \"U_RscPrpCode\") VALUES ('3', '3', 'SPEED')");
            var user = new ClientUser();
            Gui.Application application = user.Application;
            var messages = new List<string>();
            // Collects status bar texts prefixed with their message type, so an error raised
            // during add or find fails the DoesNotContain check below.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "PRESS01";
            ((Gui.EditText)form.Items.Item("rscNamBox").Specific).Value = "Press one";
            // Item 1 adds in add mode; after menu 1281 the same button finds by the code typed
            // again.
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "PRESS01";
            form.Items.Item("1").Click();

            // A successful find leaves the form in OK mode with the stored name loaded into the
            // header data source.
            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Press one", form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").GetValue("U_RscName", 0).Trim());

            // On the found resource the times are typed, and a right-click on the matrix followed
            // by menu 1292 gives the line that the choose and cell steps address as row 1.
            user.Do("set", form.UniqueID, "rscSeTBox", "20");
            user.Do("set", form.UniqueID, "rscRuTBox", "45");
            user.Do("rclick", form.UniqueID, "rscPrpMtx");
            user.Do("menu", "1292");
            user.Do("choose", form.UniqueID, "rscPrpMtx", "prpCodCol", "1", "3");
            user.Do("cell", form.UniqueID, "rscPrpMtx", "PrpConValu", "1", "100");
            user.Do("press", form.UniqueID, "1");
            // The casts to float8 and int keep the expected texts such as '20 45' and 'SPEED 100'
            // free of the columns' numeric formatting.
            Assert.Equal("20 45", ClientUser.Rows(company, "SELECT \"U_SetupTime\"::float8, \"U_RunTime\"::float8 FROM \"@DORBEFEN_ORSC\""));
            Assert.Equal("SPEED 100", ClientUser.Rows(company, "SELECT \"U_PrpCode\", \"U_PrpConValue\"::float8 FROM \"@DORBEFEN_RSC1\""));
        }

        [Fact]
        public void APropertyLinesConditionTypeIsPickedAndKeptAfterFind()
        {
            Company company = FreshDatabase.Make("sbo_test_md_rsc_cond", "Resources", "Calendars.ResourceCalendar", "ResourcesAccounting", "ResourcesProperty");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OPRR\" (\"Code\", \"Name\", \"U_RscPrpCode\") VALUES ('3', '3', 'SPEED')");
            var user = new ClientUser();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                // The condition type GT is set on the new line before the add. The find must then
                // load it back into the line data source.
                user.Do("menu", "1282");
                user.Do("set", form.UniqueID, "rscCodBox", "PRESS02");
                user.Do("rclick", form.UniqueID, "rscPrpMtx");
                user.Do("menu", "1292");
                user.Do("choose", form.UniqueID, "rscPrpMtx", "prpCodCol", "1", "3");
                user.Do("cell", form.UniqueID, "rscPrpMtx", "conTypCol", "1", "GT");
                user.Do("press", form.UniqueID, "1");
                user.Do("menu", "1281");
                user.Do("set", form.UniqueID, "rscCodBox", "PRESS02");
                user.Do("press", form.UniqueID, "1");
                Assert.Equal("GT", form.DataSources.DBDataSources.Item("@DORBEFEN_RSC1").GetValue("U_PrpConType", 0).Trim());
            }
            finally
            {
                // Closes the form even when an assert fails.
                form.Close();
            }
        }

        // A subcontractor counts as one resource: picking the type sets the count the user typed back to 1.
        [Fact]
        public void ASubcontractorIsAddedWithACountOfOne()
        {
            Company company = FreshDatabase.Make("sbo_test_md_rsc_sub", "Resources", "Calendars.ResourceCalendar", "ResourcesAccounting", "ResourcesProperty");
            var user = new ClientUser();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                user.Do("menu", "1282");
                user.Do("set", form.UniqueID, "rscCodBox", "SUB01");
                user.Do("set", form.UniqueID, "nbrres", "3");
                user.Do("set", form.UniqueID, "RscTpCbx", "S");
                user.Do("press", form.UniqueID, "1");
                Assert.Equal("S 1", ClientUser.Rows(company, "SELECT \"U_RscType\", \"U_ResourceCount\"::int FROM \"@DORBEFEN_ORSC\""));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
