/*
 * Tests two property screens with one helper: for a given menu it builds a fresh database, loads
 * the screen, types TEMP in oprCodBox and presses item "1" after menu 1282, then types TEMP again
 * after menu 1281 and presses "1" once more. Any status bar message other than a success fails the
 * test, the form must end in OK mode, and the helper returns the code read from the screen's table
 * so each test can compare it with TEMP.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The operation property screen (menu DORBEFEN_16) and the operation input/output property screen
    /// (DORBEFEN_18): a property added there under the code typed into the code box is found again by
    /// that code.
    /// </summary>
    public class OperationPropertyScreenTests
    {
        private static string AddAndFind(string database, string menu, string table, string codeField)
        {
            FreshDatabase.Make(database, "OperationProperties", "Wordbook");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            try
            {
                var messages = new List<string>();
                // Records every status bar message that is not smt_Success as its type and text;
                // subscribing before both menus means messages from either press are caught.
                application.StatusBarEvent += (text, type) => { if (type != Gui.BoStatusBarMessageType.smt_Success) messages.Add(type + " " + text); };
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("oprCodBox").Specific).Value = "TEMP";
                form.Items.Item("1").Click();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("oprCodBox").Specific).Value = "TEMP";
                // The second press uses the same code; an empty message list and OK mode
                // afterwards are what the test takes as the property being found.
                form.Items.Item("1").Click();

                Assert.Empty(messages);
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                // Row 0 of the data source holds what the last press loaded; Trim drops padding.
                return form.DataSources.DBDataSources.Item(table).GetValue(codeField, 0).Trim();
            }
            finally
            {
                // The form is closed even when an assert throws.
                form.Close();
            }
        }

        [Fact]
        public void AnOperationPropertyAddedOnItsScreenIsFoundAgain()
        {
            Assert.Equal("TEMP", AddAndFind("sbo_test_routing_oprprp", "DORBEFEN_16", "@DORBEFEN_OPRO", "U_OprPrpCode"));
        }

        [Fact]
        public void AnOperationInOutPropertyAddedOnItsScreenIsFoundAgain()
        {
            Assert.Equal("TEMP", AddAndFind("sbo_test_routing_oprio", "DORBEFEN_18", "@DORBEFEN_OIOP", "U_PrpCode"));
        }
    }
}
