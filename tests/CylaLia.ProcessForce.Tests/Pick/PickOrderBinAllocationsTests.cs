/*
 * Checks bin allocation on a pick order whose warehouse uses bin locations, across the order
 * screen, its batch selector and the selector's bin allocations screen, all driven through the
 * client's non-public static Commands.Run reached by reflection. Both tests seed one batch item
 * whose stock lies in bins, save a pick order needing 4, load it on the screen, open the selector
 * with Ctrl+Tab on the line and press the line's row through the selector's handler before Auto
 * Select. After Auto Select the row is pressed once more, then the bins screen is opened from the
 * BinAlloc link of the selected batch grid, and its UID is read from the selector's udsChild user
 * data source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick order screen (menu DORBEFEN_24) on a database of its own, its line's warehouse with bin
    /// locations: the batch selector's Auto Select picks 4 of the batch, whose bins it allocates first in
    /// first (2 of bin W24-A, 2 of W24-B); the selected batch's bin allocation link opens the bin
    /// allocations screen with them, and the order's Update saves them (@DORBEFEN_POR5).
    /// </summary>
    public class PickOrderBinAllocationsTests
    {
        const string Database = "sbo_test_pick_bins";

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Columns of each row are joined by | in the invariant culture; the query below casts
        /// quantities to integer so they compare as whole numbers.
        /// </summary>
        static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => System.Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            }
            return rows;
        }

        [Fact]
        public void AutoSelectAllocatesTheBatchesBinsAndTheOrderSavesThem()
        {
            var company = FreshDatabase.Make(Database, "PickOrder", "Configuration", "AdditionalBatchDetails");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('POB24', 'Batch item', 'Y')");
            // BinActivat Y makes W24 a bin location warehouse, the case both tests exercise.
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('W24', 'Stores', 'Y')");
            Sql("INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (11, 'W24-A', 'W24'), (12, 'W24-B', 'W24')");
            Sql("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'POB24', 1, 'B-ONE')");
            Sql("INSERT INTO \"OBTQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES (1, 'POB24', 1, 'W24', 5, 1)");
            // B-ONE's 5 in W24 lie in bin 11 (2) and bin 12 (3); the two bin rows add up to the
            // OBTQ quantity of 5.
            Sql("INSERT INTO \"OBBQ\" (\"AbsEntry\", \"ItemCode\", \"SnBMDAbs\", \"BinAbs\", \"OnHandQty\", \"WhsCode\") VALUES (1, 'POB24', 1, 11, 2, 'W24'), (2, 'POB24', 1, 12, 3, 'W24')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "POB24";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_SrcWhsCode = "W24";
            // The line needs 4, so bin 11's 2 are not enough and 2 more must come from bin 12,
            // leaving 1 there.
            order.RequiredItems.U_PlannedQty = 4;
            order.RequiredItems.U_PickedQty = 4;
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            // The order must be loaded in OK mode before the selector is opened from its line.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "key", new List<string> { form.UniqueID, "porRqIMtx", "rqIPiQCol", "1", "9", "ctrl" } });
            // Key 9 with ctrl on row 1 of the picked quantity column opens the selector; the order
            // screen's AssgForm user data source gives its UID.
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            Assert.Equal("DORBEFEN_POrdBtchSel", selector.TypeEx);
            Gui.DataTable lines = selector.DataSources.DataTables.Item("dtPickItms");
            Assert.Equal("POB24", lines.GetValue("ItemCode", 0));
            // The line's open quantity equals the 4 planned and picked on the saved order.
            Assert.Equal(4d, (double)lines.GetValue("OpenQty", 0));
            // The line's row pressed on the selector's items grid (its item handler, as the client raises it
            // for a grid cell) shows the warehouse's batches of the line's item.
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            // The same press event object is used again for the second press below.
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_POrdBtchSel");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });

            // Auto Select takes all 4 from B-ONE, the only batch, and fills the bins in turn: 2
            // from bin 11, all it holds, then 4 - 2 = 2 from bin 12.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "AutoSelect" } });
            var held = (IPickOrder)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            Assert.Equal(new[] { "11|2|1", "12|2|1" }, held.BinAllocations.Where(b => b.U_BinAbsEntry > 0).Select(b => b.U_BinAbsEntry + "|" + b.U_Quantity + "|" + b.U_SnAndBnLine));

            // The line pressed again lists its selected batch; its bin allocation link opens the bin allocations screen.
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            // The link is followed on row 0 of the BinAlloc column of the selected batch grid.
            run.Invoke(null, new object[] { application, "link", new List<string> { selectorUid, "grdSelBtn", "BinAlloc", "0" } });
            Gui.Form bins = application.Forms.Item(selector.DataSources.UserDataSources.Item("udsChild").Value);
            Assert.Equal("POBinAlloc", bins.TypeEx);
            Gui.DataTable binLines = bins.DataSources.DataTables.Item("dtBinAlloc");
            // The bins screen shows bin codes rather than entries: bins 11 and 12 appear as W24-A
            // and W24-B, with 2 each.
            Assert.Equal(new[] { "W24-A|2", "W24-B|2" }, Enumerable.Range(0, binLines.Rows.Count).Select(r => binLines.GetValue("Bin", r) + "|" + binLines.GetValue("Alloc", r)));
            bins.Close();

            // The selector's OK hands the picks and allocations to the order screen and leaves it
            // in update mode; the screen's item 1 then saves them.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "1" } });
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            // The join links each @DORBEFEN_POR5 row to its @DORBEFEN_POR2 batch row by DocEntry
            // and LineId = U_SnAndBnLine, so both saved allocations must point at the B-ONE row.
            Assert.Equal(new[] { "11|2|B-ONE", "12|2|B-ONE" },
                Rows("SELECT A.\"U_BinAbsEntry\", CAST(A.\"U_Quantity\" AS integer), P.\"U_BnDistNumber\" FROM \"@DORBEFEN_POR5\" A INNER JOIN \"@DORBEFEN_POR2\" P ON P.\"DocEntry\" = A.\"DocEntry\" AND P.\"LineId\" = A.\"U_SnAndBnLine\" ORDER BY A.\"U_BinAbsEntry\""));
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void SingleChoiceOnABinHoldingMoreThanTheBatchPickedAllocatesThePickedQuantity()
        {
            // With its own database name, this test seeds through ClientUser.Rows with the
            // company, because the Sql helper always reaches the Database constant's database.
            var company = FreshDatabase.Make("sbo_test_pick_bins_single", "PickOrder", "Configuration", "AdditionalBatchDetails");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('POB24', 'Batch item', 'Y')");
            ClientUser.Rows(company, "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('W24', 'Stores', 'Y')");
            ClientUser.Rows(company, "INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (11, 'W24-A', 'W24')");
            ClientUser.Rows(company, "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'POB24', 1, 'B-ONE')");
            ClientUser.Rows(company, "INSERT INTO \"OBTQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES (1, 'POB24', 1, 'W24', 6, 1)");
            // The one bin holds all 6 of the batch, more than the 4 the line needs.
            ClientUser.Rows(company, "INSERT INTO \"OBBQ\" (\"AbsEntry\", \"ItemCode\", \"SnBMDAbs\", \"BinAbs\", \"OnHandQty\", \"WhsCode\") VALUES (1, 'POB24', 1, 11, 6, 'W24')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "POB24";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_SrcWhsCode = "W24";
            order.RequiredItems.U_PlannedQty = 4;
            order.RequiredItems.U_PickedQty = 4;
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "key", new List<string> { form.UniqueID, "porRqIMtx", "rqIPiQCol", "1", "9", "ctrl" } });
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_POrdBtchSel");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "AutoSelect" } });
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            run.Invoke(null, new object[] { application, "link", new List<string> { selectorUid, "grdSelBtn", "BinAlloc", "0" } });
            Gui.Form bins = application.Forms.Item(selector.DataSources.UserDataSources.Item("udsChild").Value);
            Gui.DataTable binLines = bins.DataSources.DataTables.Item("dtBinAlloc");
            // Auto Select already allocates only the 4 the line needs from this bin, not the 6 it
            // holds.
            Assert.Equal(new[] { "W24-A|4" }, Enumerable.Range(0, binLines.Rows.Count).Select(r => binLines.GetValue("Bin", r) + "|" + binLines.GetValue("Alloc", r)));

            // Single choice on the one bin, which holds 6 of the batch, allocates the 4 picked, not more.
            run.Invoke(null, new object[] { application, "set", new List<string> { bins.UniqueID, "btnAlloc", "SingleChoice" } });
            // dtBinAlloc is read from the form again after the change, and the single row must
            // still show 4.
            binLines = bins.DataSources.DataTables.Item("dtBinAlloc");
            Assert.Equal(new[] { "W24-A|4" }, Enumerable.Range(0, binLines.Rows.Count).Select(r => binLines.GetValue("Bin", r) + "|" + binLines.GetValue("Alloc", r)));
            bins.Close();
            form.Close();
            company.Disconnect();
        }
    }
}
