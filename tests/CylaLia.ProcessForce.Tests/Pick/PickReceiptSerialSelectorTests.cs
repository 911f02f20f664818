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
    /// The pick receipt screen (menu DORBEFEN_53) on a database of its own: a saved receipt whose line picks 2 of a
    /// serial managed item offers on a right click of that line its selector entry, which opens the serial
    /// selector (PickReceiptHelper.ShowSelector) with the line; with the line pressed there, a revision picked in a serial row's revision list becomes its revision, OK refuses a serial
    /// already in stock in the line's warehouse (OSRN, OSRQ) and writes a new serial onto the receipt screen.
    /// </summary>
    public class PickReceiptSerialSelectorTests
    {
        /// <summary>
        /// Database of the first test; the other tests append _nopress, _rcpt or _del so that each
        /// one gets its own database.
        /// </summary>
        const string Database = "sbo_test_pick_serial2";

        /// <summary>
        /// Runs one statement on a new connection; the database defaults to the first test's, and
        /// the other tests pass their own.
        /// </summary>
        static void Sql(string sql, string database = Database)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void TheSelectorEntryOpensTheSerialSelectorAndItsOkWritesTheSerialBack()
        {
            // FreshDatabase builds the database with user fields for OITB and the listed objects,
            // and the seed rows below go in after it.
            var company = FreshDatabase.MakeWithUserFields(Database, new[] { "OITB" }, "PickReceipt", "ItemDetails", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            // PRS23 is serial managed; serial SN-23-0 is recorded in OSRN and held with quantity 1
            // in W23 through OSRQ, which is what later makes OK refuse it.
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('PRS23', 'Serial item', 'Y')");
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W23', 'Receipts')");
            Sql("INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'PRS23', 1, 'SN-23-0')");
            Sql("INSERT INTO \"OSRQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\") VALUES (1, 'PRS23', 1, 'W23', 1)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Saved through the API, so the DocNum used for the find below is the number the
            // object assigned; planned quantity 2 asks for two serials on the line.
            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            receipt.RequiredItems.Add();
            receipt.RequiredItems.U_ItemCode = "PRS23";
            receipt.RequiredItems.U_DstWhsCode = "W23";
            receipt.RequiredItems.U_PlannedQty = 2;
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = receipt.DocNum.ToString();
            form.Items.Item("1").Click();
            // OK mode confirms that the find loaded the saved receipt.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            // The UI library's non-public static Commands.Run replays user input from the
            // application, a command name and that command's arguments.
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            string entry = "DORBEFEN_PickReceiptSelector" + form.UniqueID + "|1";
            // Chooses the entry during the right click, but only for this form's before-action
            // event and only when the entry exists by then; bubble stays true so the other
            // handlers still run.
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID && form.Menu.Exists(entry))
                    run.Invoke(null, new object[] { application, "menu", new List<string> { entry, form.UniqueID } });
            };
            // Subscribed just around the one right click and removed afterwards, so it cannot fire
            // on later events.
            application.RightClickEvent += pick;
            // Right click on row 1 of the required items matrix, in its item code column.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });
            application.RightClickEvent -= pick;

            // The screen keeps the UID of the selector it opened in its AssgForm user data source.
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            Assert.Equal("DORBEFEN_PReceiptSerSel", selector.TypeEx);
            // Row 0 of the selector's dtPickItms holds the item of the clicked line.
            Assert.Equal("PRS23", selector.DataSources.DataTables.Item("dtPickItms").GetValue("ItemCode", 0));

            // The line's row pressed on the items grid; a serial typed into its serial row and OK pressed.
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_PReceiptSerSel");
            // Builds a before-action ITEM_PRESSED event on grdItms row 0 through ItemEvent's
            // non-public For, then passes it, wrapped in PItemEvent, straight to the handler
            // registered for the selector's form type.
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Gui.DataTable serials = selector.DataSources.DataTables.Item("dtSerials");
            // A revision of the item picked in the serial row's revision list (CFL_RevisionCode) becomes the row's revision.
            Sql("INSERT INTO \"@DORBEFEN_OIRV\" (\"Code\", \"Name\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_ItemCode\") VALUES ('R23', 'R23', 'R23', 'Revision 23', 'ACT', 'PRS23')");
            run.Invoke(null, new object[] { application, "choose", new List<string> { selectorUid, "grdSerials", "RevCode", "0", "R23" } });
            // The chosen row shows both the code R23 and its description.
            Assert.Equal("R23|Revision 23", serials.GetValue("RevCode", 0) + "|" + serials.GetValue("RevName", 0));
            Gui.DBDataSource pickedLines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE2");
            selector.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            // Same builder, now for item 1 with no column and row -1; this one press event is
            // reused for both OK attempts below.
            press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1 });
            // A serial already in stock in the warehouse (OSRN, OSRQ quantity 1) blocks OK: nothing is written.
            serials.SetValue("IntSerial", 0, "SN-23-0");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            // Every row of the @DORBEFEN_PRE2 source is checked, so a serial written to any picked
            // line fails the test.
            Assert.DoesNotContain(Enumerable.Range(0, pickedLines.Size), r => pickedLines.GetValue("U_SnDistNumber", r).Trim().Length > 0);
            // A serial with no stock record passes the check.
            serials.SetValue("IntSerial", 0, "SN-23-1");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            var shown = Enumerable.Range(0, pickedLines.Size).Select(r => pickedLines.GetValue("U_SnDistNumber", r).Trim()).Where(s => s.Length > 0);
            // Exactly one picked row shows a serial, and it is the new one.
            Assert.Equal(new[] { "SN-23-1" }, shown);
            // Writing the serial moves the receipt form from OK mode into update mode.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            // Forms are closed and the Company is disconnected at the end, since each test opens
            // its own.
            selector.Close();
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void OkWithoutALinePressedKeepsTheLinesSerials()
        {
            // Own database, named from the first test's.
            const string database = Database + "_nopress";
            var company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB" }, "PickReceipt", "ItemDetails", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('PA', 'Serial A', 'Y')", database);
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W23', 'Receipts')", database);
            Sql("INSERT INTO \"@DORBEFEN_OPRE\" (\"DocEntry\", \"DocNum\", \"Object\", \"Status\", \"Canceled\") VALUES (1, 1, 'DORBEFEN_53', 'O', 'N')", database);
            Sql("INSERT INTO \"@DORBEFEN_PRE1\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"Object\", \"U_DocType\", \"U_ItemCode\", \"U_PlannedQty\", \"U_PickedQty\", \"U_DstWhsCode\", \"U_LineNum\") VALUES " +
                "(1, 1, 0, 'DORBEFEN_53', '59', 'PA', 1, 1, 'W23', 1)", database);
            Sql("INSERT INTO \"@DORBEFEN_PRE2\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"Object\", \"U_ItemCode\", \"U_SnDistNumber\", \"U_Quantity\", \"U_Receipted\", \"U_ReqItmLn\") VALUES " +
                "(1, 1, 0, 'DORBEFEN_53', 'PA', 'SN1', 1, 'N', 1)", database);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = "1";
            form.Items.Item("1").Click();
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // With no handler attached, the right click lets the screen add the entry, and the
            // menu command then chooses it.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_PickReceiptSelector" + form.UniqueID + "|1", form.UniqueID } });
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);

            // No line pressed on the items grid, OK pressed: the line's serial stays on the receipt screen.
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_PReceiptSerSel");
            // OK is pressed without a line being pressed on grdItms first.
            selector.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1 });
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Gui.DBDataSource pickedLines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE2");
            var shown = Enumerable.Range(0, pickedLines.Size).Select(r => pickedLines.GetValue("U_SnDistNumber", r).Trim()).Where(s => s.Length > 0);
            // The picked rows keep SN1 and gain no other serial.
            Assert.Equal(new[] { "SN1" }, shown);
            // The receipt form still goes into update mode.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            selector.Close();
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void OkOnALineWithAReceiptedSerialGivesNoQuantityMismatchWarning()
        {
            const string database = Database + "_rcpt";
            var company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB" }, "PickReceipt", "ItemDetails", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('PA', 'Serial A', 'Y')", database);
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W23', 'Receipts')", database);
            Sql("INSERT INTO \"@DORBEFEN_OPRE\" (\"DocEntry\", \"DocNum\", \"Object\", \"Status\", \"Canceled\") VALUES (1, 1, 'DORBEFEN_53', 'O', 'N')", database);
            Sql("INSERT INTO \"@DORBEFEN_PRE1\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"Object\", \"U_DocType\", \"U_ItemCode\", \"U_PlannedQty\", \"U_PickedQty\", \"U_DstWhsCode\", \"U_LineNum\") VALUES " +
                "(1, 1, 0, 'DORBEFEN_53', '59', 'PA', 2, 1, 'W23', 1)", database);
            Sql("INSERT INTO \"@DORBEFEN_PRE2\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"Object\", \"U_ItemCode\", \"U_SnDistNumber\", \"U_Quantity\", \"U_Receipted\", \"U_ReqItmLn\") VALUES " +
                "(1, 1, 0, 'DORBEFEN_53', 'PA', 'SN0', 1, 'Y', 1), (1, 2, 1, 'DORBEFEN_53', 'PA', 'SN1', 1, 'N', 1)", database);
            var messages = new List<string>();
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Only message texts are kept, to search them for the warning key below.
            application.StatusBarEvent += (text, type) => messages.Add(text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = "1";
            form.Items.Item("1").Click();
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_PickReceiptSelector" + form.UniqueID + "|1", form.UniqueID } });
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);

            // The line pressed and OK pressed: one open serial on a line picking 1, beside one already receipted.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "grdItms", "0" } });
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_PReceiptSerSel");
            selector.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            // Messages from opening and pressing are dropped, so only those raised by OK are
            // checked.
            messages.Clear();
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1 });
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Assert.DoesNotContain(messages, m => m.Contains("DORBEFEN_RequiredPickedQtyIsNotEqualToSumOfPickedItemsQuantities"));
            var held = (IPickReceipt)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            Assert.Equal(1d, held.RequiredItems.First(r => r.U_LineNum == 1).U_PickedQty);
            selector.Close();
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void DeletingASerialRowKeepsTheSameSerialOfAnotherItem()
        {
            const string database = Database + "_del";
            var company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB" }, "PickReceipt", "ItemDetails", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('PA', 'Serial A', 'Y'), ('PB', 'Serial B', 'Y')", database);
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W23', 'Receipts')", database);
            Sql("INSERT INTO \"@DORBEFEN_OPRE\" (\"DocEntry\", \"DocNum\", \"Object\", \"Status\", \"Canceled\") VALUES (1, 1, 'DORBEFEN_53', 'O', 'N')", database);
            // Two required lines, PA and PB, each picked 1 into W23.
            Sql("INSERT INTO \"@DORBEFEN_PRE1\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"Object\", \"U_DocType\", \"U_ItemCode\", \"U_PlannedQty\", \"U_PickedQty\", \"U_DstWhsCode\", \"U_LineNum\") VALUES " +
                "(1, 1, 0, 'DORBEFEN_53', '59', 'PA', 1, 1, 'W23', 1), (1, 2, 1, 'DORBEFEN_53', '59', 'PB', 1, 1, 'W23', 2)", database);
            // Both picked rows carry serial SN1, one for each item, so only the item code tells
            // them apart.
            Sql("INSERT INTO \"@DORBEFEN_PRE2\" (\"DocEntry\", \"LineId\", \"VisOrder\", \"Object\", \"U_ItemCode\", \"U_SnDistNumber\", \"U_Quantity\", \"U_Receipted\", \"U_ReqItmLn\") VALUES " +
                "(1, 1, 0, 'DORBEFEN_53', 'PA', 'SN1', 1, 'N', 1), (1, 2, 1, 'DORBEFEN_53', 'PB', 'SN1', 1, 'N', 2)", database);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = "1";
            form.Items.Item("1").Click();
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_PickReceiptSelector" + form.UniqueID + "|1", form.UniqueID } });
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;

            // PA's serial SN1 deleted through the serial grid's right click; PB's SN1 stays picked.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "grdItms", "0" } });
            run.Invoke(null, new object[] { application, "rclick", new List<string> { selectorUid, "grdSerials", "IntSerial", "0" } });
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DelRow", selectorUid } });
            var held = (IPickReceipt)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            // After the delete, only PB's row on the receipt the selector holds still has SN1.
            Assert.Equal(new[] { "PB" }, held.PickedItems.Where(p => p.U_SnDistNumber == "SN1").Select(p => p.U_ItemCode));
            // The selector is looked up again by its UID so it can be closed.
            application.Forms.Item(selectorUid).Close();
            form.Close();
            company.Disconnect();
        }
    }
}
