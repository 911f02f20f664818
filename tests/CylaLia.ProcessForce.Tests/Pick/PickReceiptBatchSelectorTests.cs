using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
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
    /// The pick receipt screen (menu DORBEFEN_53) on a database of its own: a saved receipt whose line
    /// picks 5 of a batch managed item offers on a right click of that line its selector entry; the
    /// entry generates the line's picked batch from the item's batch template (PickReceiptHelper.
    /// GeneratePickItemsForAllLines, with the line's receipt price) and opens the batch selector with the line;
    /// the line pressed there shows its batch, OK writes the edited batch back onto the receipt screen, and the
    /// selector's Generate Batches button opens the batch generator, whose batch joins the selector's grid.
    /// </summary>
    public class PickReceiptBatchSelectorTests
    {
        const string Database = "sbo_test_pick_batch2";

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
        public void TheSelectorEntryOpensTheLinesGeneratedBatchAndItsOkWritesItBack()
        {
            var company = FreshDatabase.MakeWithUserFields(Database, new[] { "OITB" }, "PickReceipt", "ItemDetails", "BatchTemplate", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('PRB23', 'Batch item', 'Y')");
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W23', 'Receipts')");
            Sql("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"AvgPrice\") VALUES ('PRB23', 'W23', 12.5)");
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

            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            receipt.RequiredItems.Add();
            receipt.RequiredItems.U_ItemCode = "PRB23";
            receipt.RequiredItems.U_DstWhsCode = "W23";
            receipt.RequiredItems.U_PlannedQty = 5;
            receipt.RequiredItems.U_PickedQty = 5;
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = receipt.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            string entry = "DORBEFEN_PickReceiptSelector" + form.UniqueID + "|1";
            bool offered = false;
            // The user picks the entry while the context menu is up.
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || info.FormUID != form.UniqueID)
                    return;
                offered = form.Menu.Exists(entry);
                if (offered)
                    run.Invoke(null, new object[] { application, "menu", new List<string> { entry, form.UniqueID } });
            };
            application.RightClickEvent += pick;
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });
            application.RightClickEvent -= pick;
            Assert.True(offered);

            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            Assert.Equal("DORBEFEN_PReceiptBatchS", selector.TypeEx);
            Gui.DataTable lines = selector.DataSources.DataTables.Item("dtPickItms");
            Assert.Equal(1, lines.Rows.Count);
            Assert.Equal("PRB23", lines.GetValue("ItemCode", 0));

            var held = (IPickReceipt)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            var picked = held.PickedItems.Where(p => p.U_ItemCode == "PRB23").ToList();
            Assert.Single(picked);
            Assert.Equal("B-PRB23-8", picked[0].U_BnDistNumber);
            Assert.Equal(5d, picked[0].U_Quantity);
            Assert.Equal("I", picked[0].U_BnQCStatus);
            held.RequiredItems.SetCurrentLine(0);
            Assert.Equal(12.5, held.RequiredItems.U_Price);
            // The line's row pressed on the selector's items grid (its item handler, as the client raises it
            // for a grid cell) shows the line's batches.
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_PReceiptBatchS");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Gui.DataTable batches = selector.DataSources.DataTables.Item("dtBatches");
            Assert.Equal("B-PRB23-8", batches.GetValue("Batch", 0));
            Assert.Equal(5d, (double)batches.GetValue("BatchQty", 0));

            // The first batch's quantity changed to 4 and OK pressed: the receipt screen shows the picked batch of 4.
            batches.SetValue("BatchQty", 0, 4d);
            selector.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1 });
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Gui.DBDataSource pickedLines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE2");
            var shown = Enumerable.Range(0, pickedLines.Size).Where(r => pickedLines.GetValue("U_BnDistNumber", r).Trim().Length > 0)
                .ToDictionary(r => pickedLines.GetValue("U_BnDistNumber", r).Trim(), r => double.Parse(pickedLines.GetValue("U_Quantity", r), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(new Dictionary<string, double> { { "B-PRB23-8", 4 } }, shown);
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);

            // Its Generate Batches button opens the batch generator for the line; a batch generated there joins the grid.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "btnGenBtch" } });
            string generatorUid = selector.DataSources.UserDataSources.Item("ChildUID").Value;
            Gui.UserDataSources generator = application.Forms.Item(generatorUid).DataSources.UserDataSources;
            generator.Item("Counter").Value = "1";
            generator.Item("Qty").ValueEx = "3";
            run.Invoke(null, new object[] { application, "press", new List<string> { generatorUid, "18" } });
            Assert.Equal(new[] { "B-PRB23-8", "B-PRB23-9" }, Enumerable.Range(0, 2).Select(r => (string)batches.GetValue("Batch", r)));
            Assert.Equal(3d, (double)batches.GetValue("BatchQty", 1));
            selector.Close();
            form.Close();
            company.Disconnect();
        }
    }
}
