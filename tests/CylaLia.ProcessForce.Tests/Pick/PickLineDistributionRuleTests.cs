// The pick order and pick receipt screens (menus DORBEFEN_24, DORBEFEN_53): a line's distribution rule link (column
// OcrCodeDS) opens the distribution rule selection screen, and the rule picked there lands in the line.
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

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// Both screens go through the same steps and differ only in the menu, line matrix and line
    /// table passed in.
    /// </summary>
    public class PickLineDistributionRuleTests
    {
        /// <summary>
        /// Each row gives the database suffix, the object tables FreshDatabase.Make sets up, the
        /// menu to open, the line matrix's item UID and the line table bound to that matrix.
        /// </summary>
        [Theory]
        [InlineData("po", "PickOrder", "DORBEFEN_24", "porRqIMtx", "@DORBEFEN_POR1")]
        [InlineData("pr", "PickReceipt", "DORBEFEN_53", "preRqIMtx", "@DORBEFEN_PRE1")]
        public void TheRulePickedForALineLandsInTheLine(string db, string tables, string menu, string matrix, string lineTable)
        {
            // The suffix gives each case a database of its own, so the two runs share no rows.
            Company company = FreshDatabase.Make("sbo_test_pick_dr" + db, tables, "Configuration");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // CC1 is the only distribution rule added, active in dimension 1; it is the code
            // chosen later on the selection screen.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded and its event handlers registered before any form is
            // opened.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The client's non-public command runner takes the application, a command name and its
            // arguments; it drives link, choose and press below.
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            try
            {
                // The line is written to the data source at offset 0 and then loaded into the
                // matrix, where it shows as row 1, the row the link command names.
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item(lineTable);
                lines.Clear();
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "ITEM1");
                ((Gui.Matrix)form.Items.Item(matrix).Specific).LoadFromDataSource();
                Assert.Equal(Gui.BoFormItemTypes.it_LINKED_BUTTON, ((Gui.Matrix)form.Items.Item(matrix).Specific).Columns.Item("OcrCodeDS").Type);
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, matrix, "OcrCodeDS", "1" } });
                Gui.Form selection = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DistrRule", selection.TypeEx);
                // CC1 is chosen in column Col02 of row 1 of the selection screen's item 3, and
                // item 1 is then pressed to accept it.
                run.Invoke(null, new object[] { application, "choose", new List<string> { selection.UniqueID, "3", "Col02", "1", "CC1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });

                Assert.Equal("CC1", lines.GetValue("U_OcrCode", 0).Trim());
                // The item code still being ITEM1 shows that the rule was written into U_OcrCode
                // without clearing the rest of the line.
                Assert.Equal("ITEM1", lines.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                // The form is closed and the company disconnected even when an assertion fails.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
