/*
 * Drives the test protocol template screen against a fresh database in each test. The first test
 * wires the UI itself: it connects the SboGuiApi, stores the application in ConnectionHolder,
 * loads the UI assembly and registers the handlers, then adds a template and finds it again. The
 * other two tests seed rows with ClientUser.Rows and act through ClientUser, naming each item they
 * set or press. Tests that hold a Company disconnect it in finally, so a failing assertion still
 * releases the connection.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The test protocol template screen (menu DORBEFEN_60) on a database of its own with 001's template object:
    /// a template added there through its data handler is stored and found again by its code; a duplicate gets a code
    /// of its own; an add the database refuses leaves what the user entered on the screen.
    /// </summary>
    public class TestProtocolTemplateAddFindTests
    {
        [Fact]
        public void ATemplateAddedOnItsScreenIsFoundAgain()
        {
            // The Company returned here is not kept; this test reads the saved values back through
            // the form's data source rather than through SQL.
            FreshDatabase.Make("sbo_test_qc_tptadd", "QualityControl.TestProtocolTemplate");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            // Each status bar message is recorded as its type followed by its text, so an error
            // message becomes a string starting with smt_Error, which the first assertion looks
            // for.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_60").LoadForm();
            // Puts the form in add mode (other tests here assert fm_ADD_MODE after menu 1282);
            // typing the code and pressing item 1 then saves the template.
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("tmpCodTbx").Specific).Value = "VISUAL";
            form.Items.Item("1").Click();
            // Menu 1281 switches to find mode (another test asserts fm_FIND_MODE after it); typing
            // the same code and pressing item 1 brings the saved template back.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("tmpCodTbx").Specific).Value = "VISUAL";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            // OK mode after the press shows that the find loaded a record.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("VISUAL", form.DataSources.DBDataSources.Item("@DORBEFEN_OTPT").GetValue("U_TemplateCode", 0).Trim());
            // Code is the table key and is filled in by the add rather than typed, so the test
            // checks only that it is present.
            Assert.False(string.IsNullOrEmpty(form.DataSources.DBDataSources.Item("@DORBEFEN_OTPT").GetValue("Code", 0).Trim()));
        }

        [Fact]
        public void ADuplicateOfATemplateWithAFullCodeEndingInAnUnderscoreIsAdded()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tptdup", "QualityControl.TestProtocolTemplate");
            try
            {
                // Seeds a template code that is 20 characters long and ends in an underscore; the
                // test is about the code the duplicate gets from it.
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OTPT"" (""Code"", ""Name"", ""U_TemplateCode"") VALUES ('1', '1', 'ABCDEFGHIJKLMNOPQRS_')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_60");
                // Finds the seeded template; the right-click and the _duplicate menu then copy it,
                // and item 1 saves the copy.
                user.Do("menu", "1281", form);
                user.Do("set", form, "tmpCodTbx", "ABCDEFGHIJKLMNOPQRS_");
                user.Do("press", form, "1");
                user.Do("rclick", form, "tmpCodTbx");
                user.Do("menu", "_duplicate", form);
                user.Do("press", form, "1");

                // Rows come back in Code order, joined by " | ": first the original, then the
                // copy, whose code keeps the first 18 characters and ends in two underscores, so
                // it is still 20 characters long.
                Assert.Equal("ABCDEFGHIJKLMNOPQRS_ | ABCDEFGHIJKLMNOPQR__", ClientUser.Rows(company, @"SELECT ""U_TemplateCode"" FROM ""@DORBEFEN_OTPT"" ORDER BY ""Code"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AnAddRefusedForATakenCodeKeepsThePickedGroupsName()
        {
            // The group object is created along with the template object because the group box's
            // list reads @DORBEFEN_OTCG.
            Company company = FreshDatabase.Make("sbo_test_qc_tptrefused", "QualityControl.TestProtocolTemplate", "QualityControl.TestProtocolGroup");
            try
            {
                // Seeds one group (Code 1, VIS, Visual checks) and a template that already holds
                // VISUAL, so the add below uses a code that is taken.
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OTCG"" (""Code"", ""Name"", ""U_GrpCode"", ""U_GrpName"") VALUES ('1', '1', 'VIS', 'Visual checks');
                    INSERT INTO ""@DORBEFEN_OTPT"" (""Code"", ""Name"", ""U_TemplateCode"") VALUES ('1', '1', 'VISUAL')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_60");
                user.Do("menu", "1282", form);
                user.Do("set", form, "tmpCodTbx", "VISUAL");
                // Picks the group with Code 1 before the add; this fills the group name user data
                // source.
                user.Do("choose", form, "tptGrCTbx", "1");
                user.Do("press", form, "1");

                // The count staying at 1 shows that the database refused the second VISUAL.
                Assert.Equal("1", ClientUser.Rows(company, @"SELECT COUNT(*) FROM ""@DORBEFEN_OTPT"""));
                // The group name picked before the refused add is still in TemGrNmDs after it.
                Assert.Equal("Visual checks", user.Application.Forms.Item(form).DataSources.UserDataSources.Item("TemGrNmDs").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
