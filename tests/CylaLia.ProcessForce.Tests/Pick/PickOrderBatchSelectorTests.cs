/*
 * Drives the pick order screen and its batch selector through the client's non-public static
 * Commands.Run, reached by reflection, and checks the results both in the selector's held pick
 * order object and in the database. Each test makes its own database, seeds a batch managed item,
 * a warehouse and batch stock, saves a pick order whose one line needs 5 of the item, loads that
 * order on the screen and opens the selector from the line. The Sql and Rows helpers open a new
 * Npgsql connection on every call and always reach the Database constant's database, so the second
 * test, which has a database of its own, seeds through ClientUser.Rows instead.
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
    /// The pick order screen (menu DORBEFEN_24) on a database of its own: Ctrl+Tab in the picked quantity
    /// of a saved order's line of a batch managed item opens the batch selector with the line and its
    /// warehouse's batches, first expiring first; its Auto Select picks the line's 5 from them (3 of the
    /// batch expiring first, 2 of the next), OK puts the picked batches on the order's screen and the
    /// screen's Update saves them (@DORBEFEN_POR2).
    /// </summary>
    public class PickOrderBatchSelectorTests
    {
        const string Database = "sbo_test_pick_batch";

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
        /// Each result row becomes its column values joined by |, formatted in the invariant
        /// culture, so expected strings such as B-EARLY|3|1|N do not depend on the machine's
        /// culture; a query with no rows gives an empty list.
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
        public void AutoSelectPicksTheFirstExpiringBatchesAndTheOrderSavesThem()
        {
            var company = FreshDatabase.Make(Database, "PickOrder", "Configuration", "AdditionalBatchDetails");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('POB24', 'Batch item', 'Y')");
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Stores')");
            // B-EARLY expires first (2027-01-01) but was received later than B-LATE, so the order
            // the selector shows must follow expiry and not receipt.
            Sql("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"ExpDate\", \"InDate\") VALUES " +
                "(1, 'POB24', 1, 'B-LATE', '2027-03-01', '2026-01-01'), (2, 'POB24', 2, 'B-EARLY', '2027-01-01', '2026-02-01')");
            // W24 holds 10 of B-LATE and only 3 of B-EARLY, so the line's 5 cannot all come from
            // the batch expiring first.
            Sql("INSERT INTO \"OBTQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES " +
                "(1, 'POB24', 1, 'W24', 10, 1), (2, 'POB24', 2, 'W24', 3, 2)");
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
            // Both quantities are 5; the selector's OpenQty for the line is asserted to be 5
            // below.
            order.RequiredItems.U_PlannedQty = 5;
            order.RequiredItems.U_PickedQty = 5;
            // Add returns 0 on success; on failure the assertion message carries the object's
            // ErrorDescription.
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            // After this menu item, entering the order's number and clicking item 1 must leave the
            // form in OK mode with the saved order on it, which the selector below works from.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Key 9 with ctrl on row 1 of the picked quantity column is the Ctrl+Tab that opens
            // the selector; its UID is then read from the screen's AssgForm user data source.
            run.Invoke(null, new object[] { application, "key", new List<string> { form.UniqueID, "porRqIMtx", "rqIPiQCol", "1", "9", "ctrl" } });
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            Assert.Equal("DORBEFEN_POrdBtchSel", selector.TypeEx);
            Gui.DataTable lines = selector.DataSources.DataTables.Item("dtPickItms");
            Assert.Equal("POB24", lines.GetValue("ItemCode", 0));
            Assert.Equal(5d, (double)lines.GetValue("OpenQty", 0));
            // The line's row pressed on the selector's items grid (its item handler, as the client raises it
            // for a grid cell) shows the warehouse's batches of the line's item.
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            // The handler is looked up by the selector's form type, and its OnItemPressedBefore is
            // called directly with the selector's UID and the wrapped event.
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_POrdBtchSel");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Gui.DataTable batches = selector.DataSources.DataTables.Item("dtBatches");
            // B-EARLY comes before B-LATE because of its earlier expiry date, even though its
            // AbsEntry is the higher one.
            Assert.Equal(new[] { "B-EARLY", "B-LATE" }, Enumerable.Range(0, batches.Rows.Count).Select(r => (string)batches.GetValue("Batch", r)));

            // Auto Select fills the line's 5 as all 3 of B-EARLY, then the remaining 5 - 3 = 2
            // from B-LATE, which holds 10.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "AutoSelect" } });
            // The selector keeps its own pick order object under pOrderUdo; only picked rows with
            // a batch number are compared, so rows without one do not count.
            var held = (IPickOrder)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            Assert.Equal(new Dictionary<string, double> { { "B-EARLY", 3 }, { "B-LATE", 2 } },
                held.PickedItems.Where(p => !string.IsNullOrEmpty(p.U_BnDistNumber)).ToDictionary(p => p.U_BnDistNumber, p => p.U_Quantity));

            // OK on the selector moves the picks onto the order screen and leaves it in update
            // mode; only the screen's own press of item 1 then writes them.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "1" } });
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            Assert.Equal(new[] { "B-EARLY|3|1|N", "B-LATE|2|1|N" },
                Rows("SELECT \"U_BnDistNumber\", CAST(\"U_Quantity\" AS integer), \"U_ReqItmLn\", \"U_Issued\" FROM \"@DORBEFEN_POR2\" ORDER BY \"U_BnDistNumber\""));
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void AutoSelectBeforeAnyLineIsPressedPicksNothingAndShowsNoError()
        {
            var company = FreshDatabase.Make("sbo_test_pick_batch_unpressed", "PickOrder", "Configuration", "AdditionalBatchDetails");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('POB24', 'Batch item', 'Y')");
            ClientUser.Rows(company, "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Stores')");
            // A single batch of 10 in W24 is seeded, so Auto Select would have stock to pick if it
            // acted on a line.
            ClientUser.Rows(company, "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"ExpDate\", \"InDate\") VALUES (1, 'POB24', 1, 'B-ONE', '2027-03-01', '2026-01-01')");
            ClientUser.Rows(company, "INSERT INTO \"OBTQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES (1, 'POB24', 1, 'W24', 10, 1)");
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
            order.RequiredItems.U_PlannedQty = 5;
            order.RequiredItems.U_PickedQty = 5;
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "key", new List<string> { form.UniqueID, "porRqIMtx", "rqIPiQCol", "1", "9", "ctrl" } });
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            // Auto Select pressed on the selector as it opens, before a row of its items grid is pressed.
            var messages = new List<string>();
            // Each message is recorded as its type's enum name followed by the text, so any error
            // message starts with smt_Error.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "AutoSelect" } });
            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            var held = (IPickOrder)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            // With no row of the items grid pressed, the held pick order must have no picked row
            // carrying a batch number.
            Assert.Empty(held.PickedItems.Where(p => !string.IsNullOrEmpty(p.U_BnDistNumber)));
            form.Close();
            company.Disconnect();
        }
    }
}
