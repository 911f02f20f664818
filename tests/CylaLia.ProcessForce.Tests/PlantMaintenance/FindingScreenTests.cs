// The findings screen (menu DORBEFEN_InsFind): a finding typed into its first row is saved by the first
// OK without an error, though it has no classes (its empty class row is made, none being there); a class
// typed into the last class row gives the next empty one.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class FindingScreenTests
    {
        [Fact]
        public void AFindingIsSavedWithoutAnError()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_finding_add", "PlantMaintenance.Inspection.Findings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            // Commands.Run, a non-public static method of the client library, carries out the
            // cell, press and key commands below as user input, so the screen's handlers see them.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
            // The finding is typed into row 1 of DataMtx and OK is pressed at once, with no class
            // row touched before the save.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DataMtx", "Code", "1", "CRACK" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            // Only error messages fail the test; a success or warning message may appear, unlike
            // the exact list the down time test expects.
            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OIFN\"");
            // Only the first returned row is read; the database is new to this test, so it should
            // hold just CRACK.
            Assert.Equal("CRACK", rs.Fields.Item("Code").Value.ToString());
        }

        [Fact]
        public void AClassTypedInTheLastClassRowGivesANewEmptyRow()
        {
            FreshDatabase.Make("sbo_test_pm_finding_class", "PlantMaintenance.Inspection.Findings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DataMtx", "Code", "1", "CRACK" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "DataMtx", "1" } });
            // ClassMtx starts with its single empty row, so row 1 is both the first and the last
            // class row when XA is typed into it.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "ClassMtx", "ClassCode", "1", "XA" } });
            // The key event with code 9 on the filled last row is what the handler is expected to
            // answer with a new empty row: RowCount goes from 1 to 2, and row 1 keeps XA.
            run.Invoke(null, new object[] { application, "key", new List<string> { form.UniqueID, "ClassMtx", "ClassCode", "1", "9" } });

            var classes = (Gui.Matrix)form.Items.Item("ClassMtx").Specific;
            Assert.Equal(2, classes.RowCount);
            Assert.Equal("XA", ((Gui.EditText)classes.Columns.Item("ClassCode").Cells.Item(1).Specific).Value);
        }
    }
}
