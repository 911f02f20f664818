/*
 * Drives one resource line of the operation screen through its distribution rule: rule CC1 is
 * inserted, the line gets resource DRILL, the rule link opens the rule selection screen, the rule
 * chosen there is written back to the line, and the press of "1" stores the operation. The stored
 * line is then checked by a query, and the operation is looked up again in find mode to show the
 * rule came back with it. Form and company are closed in finally whatever the asserts do.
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
    /// The operation screen's resource lines: the distribution rule link opens the distribution rule
    /// selection screen, the rule picked there lands in the line, and the added operation, found again, shows it; the
/// line is saved with its resource number in the operation.
    /// </summary>
    public class OperationDistributionRuleTests
    {
        /// <summary>
        /// Commands.Run is non-public and static, so it is fetched once by reflection and invoked
        /// with a null target, the application, a command word and its arguments.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void TheRulePickedForAResourceLineIsSavedWithTheOperation()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rule", "Operations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Rule CC1, active in dimension 1, is the only rule inserted; it is the value chosen
            // below.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_14").LoadForm();
            try
            {
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "oprCodBox", "OP-D" } });
                Gui.DBDataSource resources = form.DataSources.DBDataSources.Item("@DORBEFEN_OPR2");
                // Clear then InsertRecord(0) leaves exactly one line, so the record count of 1
                // checked later is this line.
                resources.Clear();
                resources.InsertRecord(0);
                resources.SetValue("U_RscCode", 0, "DRILL");
                ((Gui.Matrix)form.Items.Item("Resources").Specific).LoadFromDataSource();

                // Row "1" of the matrix is data source row 0, the line just loaded, as the read of
                // row 0 after the pick shows.
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "Resources", "OcrCodeDS", "1" } });
                Gui.Form selection = application.Forms.ActiveForm;
                // The rule selection screen must be the active form right after the link.
                Assert.Equal("DORBEFEN_DistrRule", selection.TypeEx);
                // Chooses CC1 in column Col02, row 1, of item "3" on the selection screen; its
                // press of "1" hands the pick back.
                run.Invoke(null, new object[] { application, "choose", new List<string> { selection.UniqueID, "3", "Col02", "1", "CC1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });
                // The rule is already in the operation screen's data source before anything is
                // saved.
                Assert.Equal("CC1", resources.GetValue("U_OcrCode", 0).Trim());

                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                rs.DoQuery("SELECT \"U_RscCode\", \"U_OcrCode\", \"U_OprRscCode\" FROM \"@DORBEFEN_OPR2\"");
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("DRILL", rs.Fields.Item("U_RscCode").Value);
                Assert.Equal("CC1", rs.Fields.Item("U_OcrCode").Value);
                // The saved line's resource number is 1, that of the single line.
                Assert.Equal(1, System.Convert.ToInt32(rs.Fields.Item("U_OprRscCode").Value));

                // Find mode with the same code OP-D and a press of "1" loads the saved operation;
                // OK mode afterwards shows it was found.
                form.Mode = Gui.BoFormMode.fm_FIND_MODE;
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "oprCodBox", "OP-D" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                // The same data source object is read again, now filled by the find.
                Assert.Equal("CC1", resources.GetValue("U_OcrCode", 0).Trim());
            }
            finally
            {
                // Closing and disconnecting run even when an assert throws.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
