/*
 * Checks that the select distribution rule screen shows exactly the active dimensions, each with
 * its own number. It first prepares the API database and activates dimensions 1 and 3 directly in
 * ODIM. It then connects the UI API, hands the application to ConnectionHolder, loads the UI
 * assembly and registers the event handlers. Only after that does it dispatch the menu and read
 * the matrix. The finally block leaves only dimension 1 active, whether or not an assertion
 * failed.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The select distribution rule screen (menu DORBEFEN_SDRF, form DORBEFEN_DistrRule), opened behind
    /// the licence check on the API tests' database: it lists one row per active dimension of the
    /// company (ODIM), with the dimension's own number.
    /// </summary>
    public class SelectDistributionRuleScreenTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_api";

        static void SetActive(string active)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Every ODIM row is updated, so no dimension keeps an earlier flag: codes in the
                // list become 'Y' and all others 'N'. The argument is placed in the IN list as
                // written, so "1, 3" gives IN (1, 3).
                using (var update = new NpgsqlCommand(@"UPDATE ""ODIM"" SET ""DimActive"" = CASE WHEN ""DimCode"" IN (" + active + @") THEN 'Y' ELSE 'N' END", db))
                    update.ExecuteNonQuery();
            }
        }

        [Fact]
        public void EachActiveDimensionGetsARowWithItsDescriptionAndNumber()
        {
            ApiDatabase.Prepare();
            // Leaving dimension 2 inactive opens a gap, so row 2 must show number 3 rather than
            // its row position.
            SetActive("1, 3");
            try
            {
                var api = new Gui.SboGuiApi();
                // The connection and ConnectionHolder.Application are set up before the UI
                // assembly is loaded and the registers run, and all of this happens before the
                // form is dispatched.
                api.Connect("0");
                ConnectionHolder.Application = api.GetApplication();
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                var matrix = (Gui.Matrix)form.Items.Item("3").Specific;
                // Item "3" is the matrix; cell indexes start at 1, with Col01 holding the
                // description and Col04 the number.
                Assert.Equal(2, matrix.RowCount);
                Assert.Equal("Dimension 1", matrix.Columns.Item("Col01").Cells.Item(1).Specific.Value);
                Assert.Equal("1", matrix.Columns.Item("Col04").Cells.Item(1).Specific.Value);
                Assert.Equal("Dimension 3", matrix.Columns.Item("Col01").Cells.Item(2).Specific.Value);
                Assert.Equal("3", matrix.Columns.Item("Col04").Cells.Item(2).Specific.Value);
            }
            finally
            {
                SetActive("1");
            }
        }
    }
}
