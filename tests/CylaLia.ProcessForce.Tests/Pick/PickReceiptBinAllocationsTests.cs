/*
 * Seeds a bin-activated warehouse holding a batch-managed item in three bins, saves a pick receipt
 * that picks 5 of it, and drives the screens down to the bin allocations form. The selector entry
 * of the receipt line opens the batch selector, pressing the line's grid row fills its batches,
 * and the bin quantity link opens the allocations form, whose user data source udsChild on the
 * selector names the child form. Each automatic allocation choice refills the form's dtBinAlloc
 * table, and OK writes the allocation onto the receipt object that the selector keeps under
 * pOrderUdo. The steps must run in this order, because each form is found through the one opened
 * before it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick receipt's bin allocations screen (CT_BinAllocReceipt), opened from the batch selector's bin
    /// quantity link of a picked batch: its automatic allocation "current bins" lists the bins holding the
    /// item in the line's warehouse (OIBQ), the fullest first with the batch's whole quantity, which OK puts
    /// on the receipt; "current and historical" adds the bin that held it before.
    /// </summary>
    public class PickReceiptBinAllocationsTests
    {
        /// <summary>
        /// The database belongs to this test alone; Sql below connects to it for every seed
        /// statement.
        /// </summary>
        const string Database = "sbo_test_pick_prbins";

        /// <summary>
        /// Opens a connection per statement and disposes it afterwards, so each statement stands on
        /// its own with nothing shared between calls.
        /// </summary>
        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void TheAutomaticAllocationPutsTheBatchInTheItemsCurrentBins()
        {
            var company = FreshDatabase.MakeWithUserFields(Database, new[] { "OITB" }, "PickReceipt", "ItemDetails", "BatchTemplate", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('PRB23', 'Batch item', 'Y')");
            // BinActivat 'Y' turns on bins for W23; without it the allocations form would have no
            // bins to offer.
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('W23', 'Receipts', 'Y')");
            Sql("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"AvgPrice\") VALUES ('PRB23', 'W23', 12.5)");
            // Four bins exist in W23, but only bins 1 to 3 appear in OIBQ; bin 4 (W23-04) is used
            // only at the end, when a bin is picked by hand.
            Sql("INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (1, 'W23-01', 'W23'), (2, 'W23-02', 'W23'), (3, 'W23-03', 'W23'), (4, 'W23-04', 'W23')");
            // Bin 3 holds 5 of the item, bin 1 holds 2 and bin 2 holds 0. So "current bins" lists
            // W23-03 before W23-01 and leaves out W23-02, which shows up only among the historical
            // bins.
            Sql("INSERT INTO \"OIBQ\" (\"AbsEntry\", \"ItemCode\", \"BinAbs\", \"OnHandQty\", \"WhsCode\") VALUES (1, 'PRB23', 2, 0, 'W23'), (2, 'PRB23', 3, 5, 'W23'), (3, 'PRB23', 1, 2, 'W23')");
            // The item's batch template, linked to it through @DORBEFEN_OIDT, is what the selector
            // entry uses to generate the line's batch name.
            Sql("INSERT INTO \"@DORBEFEN_OBTM\" (\"Code\", \"Name\", \"U_TemplateName\", \"U_Template\", \"U_Counter\", \"U_SuppTemplate\", \"U_SuppCounter\") VALUES ('BT23', 'BT23', 'BT23', 'B-%ItemCode%-%Counter%', 7, 'S', 0)");
            Sql("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_BtchTmpl\") VALUES ('1', '1', 'PRB23', 'BT23')");
            Sql("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_PFDfBS\" = 'R', \"U_PFDfQCS\" = 'I'");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // A planned and picked quantity of 5 gives the generated batch a quantity of 5, which
            // is the amount the allocation puts in the first bin.
            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            receipt.RequiredItems.Add();
            receipt.RequiredItems.U_ItemCode = "PRB23";
            receipt.RequiredItems.U_DstWhsCode = "W23";
            receipt.RequiredItems.U_PlannedQty = 5;
            receipt.RequiredItems.U_PickedQty = 5;
            // Add returns 0 on success; on failure the assertion shows the receipt's error text.
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);

            // The receipt's selector entry opens the batch selector with the line's generated batch.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = receipt.DocNum.ToString();
            form.Items.Item("1").Click();
            // The client's non-public Run command is reached by reflection to raise right clicks,
            // menu choices, links, presses and combo selections by name.
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The entry's id is built from the receipt form's unique id and the row number, so it
            // has to be computed after the form is loaded.
            string entry = "DORBEFEN_PickReceiptSelector" + form.UniqueID + "|1";
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // The entry is chosen only on the before-action event of this form and only if it
                // exists, while the context menu is up.
                if (info.BeforeAction && info.FormUID == form.UniqueID && form.Menu.Exists(entry))
                    run.Invoke(null, new object[] { application, "menu", new List<string> { entry, form.UniqueID } });
            };
            application.RightClickEvent += pick;
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });
            // Unsubscribed right away, so later right clicks in this application are not
            // redirected to the entry.
            application.RightClickEvent -= pick;
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            // Builds a pressed-item event for row 0 of the grdItms grid, which is the line's row,
            // and hands it straight to the selector's registered handler. That fills dtBatches, so
            // the batch row that the link below needs exists.
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_PReceiptBatchS");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });

            // The batch's bin quantity link opens the bin allocations screen; its automatic allocation is picked.
            run.Invoke(null, new object[] { application, "link", new List<string> { selectorUid, "grdBatches", "BinQty", "0" } });
            Gui.Form bins = application.Forms.Item(selector.DataSources.UserDataSources.Item("udsChild").Value);
            Assert.Equal("CT_BinAllocReceipt", bins.TypeEx);
            Gui.DataTable rows = bins.DataSources.DataTables.Item("dtBinAlloc");
            // A four-item selection sequence on btnAlloc with no item given in between the two
            // uses picks "current bins". The automatic allocation puts the batch's whole 5 on the
            // fullest bin, W23-03, and 0 on W23-01, and it leaves one empty row for manual entry.
            run.Invoke(null, new object[] { application, "set", new List<string> { bins.UniqueID, "btnAlloc", "CurrentBin" } });
            Assert.Equal(new[] { "W23-03", "W23-01", "" }, Enumerable.Range(0, rows.Rows.Count).Select(r => ((string)rows.GetValue("Bin", r)).Trim()));
            Assert.Equal(new[] { 5d, 0d, 0d }, Enumerable.Range(0, rows.Rows.Count).Select(r => (double)rows.GetValue("Alloc", r)));
            // The automatic allocation changes the rows, so the form moves to update mode; OK can
            // then save them.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, bins.Mode);
            // OK puts the allocation on the receipt the selector holds.
            run.Invoke(null, new object[] { application, "press", new List<string> { bins.UniqueID, "1" } });
            var held = (IPickReceipt)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            // Only rows with a bin entry are compared, so the blank allocation rows drop out: bin
            // 3 with 5.
            Assert.Equal(new[] { System.Tuple.Create(3, 5d) }, held.BinAllocations.Where(a => a.U_BinAbsEntry != 0).Select(a => System.Tuple.Create(a.U_BinAbsEntry, a.U_Quantity)));
            // Switching to current and historical refills the table and adds W23-02, which once
            // held the item but now has 0.
            run.Invoke(null, new object[] { application, "set", new List<string> { bins.UniqueID, "btnAlloc", "CurrentAndHistorical" } });
            Assert.Equal(new[] { "W23-03", "W23-01", "W23-02", "" }, Enumerable.Range(0, rows.Rows.Count).Select(r => ((string)rows.GetValue("Bin", r)).Trim()));
            // A bin picked from the bin column's list on the empty row takes that row.
            run.Invoke(null, new object[] { application, "choose", new List<string> { bins.UniqueID, "mtxBins", "bin", "4", "4" } });
            // The fourth row, the empty one after the three listed bins, takes W23-04, the bin
            // with AbsEntry 4, picked from the bin column's list.
            Assert.Equal("W23-04", ((string)rows.GetValue("Bin", 3)).Trim());
            // The forms are closed child first, then the company is disconnected, so the test
            // leaves no open windows behind.
            bins.Close();
            selector.Close();
            form.Close();
            company.Disconnect();
        }
    }
}
