// The manufacturing order screen's overlay quantity column (OvlValue on the operations, U_OprOverlayQty): its handler
// takes a positive quantity and refuses a negative one with an error.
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The add-on runs in the test process and loads order 1 with its single operation CUT. The
    /// test then sets the operation's OvlValue cell through the nonpublic SAPbouiCOM.Commands.Run,
    /// reached by reflection, and counts error messages from the status bar.
    /// </summary>
    public class ManufacturingOrderOverlayQuantityTests
    {
        [Fact]
        public void ANegativeOverlayQuantityIsRefused()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_manufacturingorder_movl", new[] { "IGE1", "IGN1", "JDT1" }, "ManufacturingOrder", "Resources", "ManufacturingRelations", "ItemDetails");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 5, 'RL'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 10, 'NS')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            var errors = new List<string>();
            // Only error-type status bar texts are collected, so other messages the screen shows
            // do not count.
            application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) errors.Add(text); };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            form.Items.Item("tab_6").Click();
            try
            {
                // The arguments are form id, matrix, column, row and value. A quantity of 2 on
                // operation row 1 must raise no error.
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "Operation", "OvlValue", "1", "2" } });
                Assert.Empty(errors);
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "Operation", "OvlValue", "1", "-1" } });
                // The list keeps the messages of both calls. Since the first call added none, a
                // single entry means -1 raised exactly one error.
                Assert.Single(errors);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
