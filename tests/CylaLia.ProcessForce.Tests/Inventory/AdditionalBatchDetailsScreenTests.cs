/*
 * Opens the additional batch details screen on a seeded batch and checks what it shows and what it
 * saves. OpenBatch builds a database under the name each test passes and seeds details record 9
 * with a property line, the batch, its warehouse stock and a QC test on that batch. It then
 * connects the UI, registers the events and returns the screen with record 9 found. The first test
 * reads the header, the property matrix and the stock and QC data tables. The second changes the
 * notes, saves in update mode and reads the tables back.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// The additional batch details screen (menu DORBEFEN_85, form DORBEFEN_AdtBtch), which a batch's links
    /// open through FormOpener with the details' code; opened behind the licence check on a database of its own
    /// with 001's additional batch details object: it shows a batch's details, property lines, stock and QC tests, and
    /// saves what the user changes.
    /// </summary>
    public class AdditionalBatchDetailsScreenTests
    {
        static Gui.Form OpenBatch(string database)
        {
            FreshDatabase.Make(database, "AdditionalBatchDetails", "QualityControl.QualityControlTest", "QualityControl.Complaint");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                // Details 9 for batch L1 of AB-1 with property PH at 6.5, 40 units in warehouse
                // 01, and QC test DocEntry 4 (number 104) whose batch line names L1.
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OABT"" (""Code"", ""Name"", ""U_ItemCode"", ""U_SysNumber"", ""U_DistNumber"", ""U_Status"") VALUES ('9', '9', 'AB-1', 1, 'L1', 'R');
                    INSERT INTO ""@DORBEFEN_ABTPRP"" (""Code"", ""LineId"", ""U_PrpCode"", ""U_ActualValue"") VALUES ('9', 1, 'PH', 6.5);
                    INSERT INTO ""OBTN"" (""AbsEntry"", ""ItemCode"", ""SysNumber"", ""DistNumber"") VALUES (1, 'AB-1', 1, 'L1');
                    INSERT INTO ""OBTQ"" (""AbsEntry"", ""ItemCode"", ""SysNumber"", ""WhsCode"", ""Quantity"") VALUES (1, 'AB-1', 1, '01', 40);
                    INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"") VALUES (4, 104, 'AB-1');
                    INSERT INTO ""@DORBEFEN_QCT2"" (""DocEntry"", ""LineId"", ""U_Batch"") VALUES (4, 1, 'L1')", db))
                    insert.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // What the links do after the menu's licence check: the screen, then the details' code found on it.
            return FormOpener.OpenMasterDataForm(FormDispatcher.Dispatch("DORBEFEN_85").LoadForm(), "9");
        }

        [Fact]
        public void ABatchsDetailsPropertiesAndStockAreShown()
        {
            // Each test passes its own database name, so the two tests share no data.
            Gui.Form form = OpenBatch("sbo_test_inventory_show");
            Assert.Equal("DORBEFEN_AdtBtch", form.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("L1", form.DataSources.DBDataSources.Item("@DORBEFEN_OABT").GetValue("U_DistNumber", 0).Trim());
            // Matrix cells count from 1, so Cells.Item(1) is the first property line.
            Assert.Equal("PH", ((Gui.Matrix)form.Items.Item("idtPrpMtx").Specific).Columns.Item("prpCodCol").Cells.Item(1).Specific.Value);
            Gui.DataTable stock = form.DataSources.DataTables.Item("InvData");
            Assert.Equal("01", stock.GetValue("WhsCode", 0));
            Assert.Equal(40.0, System.Convert.ToDouble(stock.GetValue("Quantity", 0)));
            // The QC table shows the test's DocNum, 104, and not its DocEntry, 4.
            Assert.Equal(104, System.Convert.ToInt32(form.DataSources.DataTables.Item("QCData").GetValue("DocNum", 0)));
        }

        [Fact]
        public void ChangedDetailsAreSaved()
        {
            Gui.Form form = OpenBatch("sbo_test_inventory_save");
            form.DataSources.DBDataSources.Item("@DORBEFEN_OABT").SetValue("U_Notes", 0, "Kept cool");
            // Update mode is set so that button 1 writes the changed notes.
            form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            form.Items.Item("1").Click();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_inventory_save"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_Notes"" FROM ""@DORBEFEN_OABT"" WHERE ""Code"" = '9'", db))
                    Assert.Equal("Kept cool", read.ExecuteScalar());
                // After the save there is still exactly one PH line, so saving does not add the
                // property lines a second time.
                using (var read = new NpgsqlCommand(@"SELECT COUNT(*) FROM ""@DORBEFEN_ABTPRP"" WHERE ""Code"" = '9' AND ""U_PrpCode"" = 'PH'", db))
                    Assert.Equal(1L, read.ExecuteScalar());
            }
        }
    }
}
