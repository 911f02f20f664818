/*
 * Adds a routing RTG-L with one operation line through the form's items, then finds it again by
 * its code. It checks three things: the line is shown again, no status bar message other than
 * success appeared, and the form is left in OK mode. The add-on is started in process and its
 * handlers registered before the form is loaded. The form is closed and the company disconnected
 * in finally.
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

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The routing screen (menu DORBEFEN_13): a routing added with an operation line keeps that line
    /// when it is found again.
    /// </summary>
    public class RoutingOperationLinesTests
    {
        [Fact]
        public void ARoutingsOperationLineIsSavedAndFoundAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprline", "Routings", "Operations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Seeds operation CUT, whose code is typed into the operation line below.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_13").LoadForm();
            try
            {
                var messages = new List<string>();
                // Collects each status bar message that is not a success, with its type, so an
                // error or warning during the add or the find fails the Assert.Empty below.
                application.StatusBarEvent += (text, type) => { if (type != Gui.BoStatusBarMessageType.smt_Success) messages.Add(type + " " + text); };
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-L";
                ((Gui.EditText)form.Items.Item("rtgNamBox").Specific).Value = "Cutting";
                var operations = (Gui.Matrix)form.Items.Item("rtgOprMtx").Specific;
                // Adds one row to the empty matrix; cell 1 of each column is then that row, given
                // sequence 10 and operation CUT.
                operations.AddRow(1, -1);
                ((Gui.EditText)operations.Columns.Item("oprSeqCol").Cells.Item(1).Specific).Value = "10";
                ((Gui.EditText)operations.Columns.Item("oprCodCol").Cells.Item(1).Specific).Value = "CUT";
                form.Items.Item("1").Click();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-L";
                // This second click of button 1, after menu 1281 and the code, brings the saved
                // routing back into the form.
                form.Items.Item("1").Click();

                Assert.Empty(messages);
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                // The matrix object taken before saving is read again after the find, and the cell
                // value is trimmed before it is compared.
                Assert.Equal("CUT", ((Gui.EditText)operations.Columns.Item("oprCodCol").Cells.Item(1).Specific).Value.Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
