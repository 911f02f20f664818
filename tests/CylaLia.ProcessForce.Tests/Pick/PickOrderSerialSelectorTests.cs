/*
 * Seeds a serial-managed item with three serials in one warehouse, another pick order (entry 90)
 * holding S-1, and a configuration value, then saves a pick order of 2 and loads it on the form. A
 * key command opens the serial selector. The test raises the selector grid's item pressed handler
 * directly, then presses Auto Select, OK and the form's Update. It checks the selector's data
 * tables, the order held by the selector and the saved serial rows.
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
    /// of a saved order's line of a serial managed item opens the serial selector with the line and its
    /// warehouse's serial numbers but the one another pick order holds; its Auto Select picks the line's 2,
    /// OK puts them on the order's screen and the screen's Update saves them (@DORBEFEN_POR2).
    /// </summary>
    public class PickOrderSerialSelectorTests
    {
        const string Database = "sbo_test_pick_serial";

        /// <summary>
        /// Opens a new connection for each statement, so every seed is committed before the form
        /// reads it.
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

        /// <summary>
        /// Joins each row's columns with "|" using the invariant culture, so a quantity of 1 reads
        /// "1".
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
        public void AutoSelectPicksFreeSerialsAndTheOrderSavesThem()
        {
            var company = FreshDatabase.Make(Database, "PickOrder", "Configuration");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('POS24', 'Serial item', 'Y')");
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Stores')");
            // Serials S-1 to S-3 each have quantity 1 in W24, matched by their system numbers 1 to
            // 3.
            Sql("INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'POS24', 1, 'S-1'), (2, 'POS24', 2, 'S-2'), (3, 'POS24', 3, 'S-3')");
            Sql("INSERT INTO \"OSRQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES " +
                "(1, 'POS24', 1, 'W24', 1, 1), (2, 'POS24', 2, 'W24', 1, 2), (3, 'POS24', 3, 'W24', 1, 3)");
            Sql("INSERT INTO \"@DORBEFEN_OPOR\" (\"DocEntry\", \"DocNum\") VALUES (90, 90)");
            // Order 90 holds S-1 unissued, so S-1 should be marked as held and left out of the
            // auto select.
            Sql("INSERT INTO \"@DORBEFEN_POR2\" (\"DocEntry\", \"LineId\", \"U_ItemCode\", \"U_SnSysNumber\", \"U_SnDistNumber\", \"U_Quantity\", \"U_Issued\") VALUES (90, 1, 'POS24', 1, 'S-1', 1, 'N')");
            Sql("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_AABPOMth\" = 'O'");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "POS24";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_SrcWhsCode = "W24";
            order.RequiredItems.U_PlannedQty = 2;
            // Planned and picked are both 2, which is the open quantity the selector must show.
            order.RequiredItems.U_PickedQty = 2;
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            // Menu 1281 switches to find mode; typing the number and clicking "1" loads the order,
            // and OK mode confirms the load.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "key", new List<string> { form.UniqueID, "porRqIMtx", "rqIPiQCol", "1", "9", "ctrl" } });
            // The form stores the opened selector's unique ID in its AssgForm data source.
            string selectorUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            Gui.Form selector = application.Forms.Item(selectorUid);
            Assert.Equal("DORBEFEN_POrdSrlSel", selector.TypeEx);
            Gui.DataTable lines = selector.DataSources.DataTables.Item("dtPickItms");
            Assert.Equal("POS24", lines.GetValue("ItemCode", 0));
            Assert.Equal(2d, (double)lines.GetValue("OpenQty", 0));
            // The line's row pressed on the selector's items grid (its item handler, as the client raises it
            // for a grid cell) shows the warehouse's serial numbers of the line's item.
            var press = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { selector, Gui.BoEventTypes.et_ITEM_PRESSED, true, "grdItms", "ItemCode", 0 });
            // The handler registered for the selector's form type is called directly, with the
            // event wrapped in a PItemEvent.
            var handler = ItemEventRegister.GetProperEvent("DORBEFEN_POrdSrlSel");
            handler.GetType().GetMethod("OnItemPressedBefore").Invoke(handler, new object[] { selectorUid, new PItemEvent(selectorUid, press) });
            Gui.DataTable serials = selector.DataSources.DataTables.Item("dtSerials");
            // Sorted, the flags must be two "0" and one "1": exactly one of the three serials is
            // shown as held by another order.
            Assert.Equal(new[] { "0", "0", "1" }, Enumerable.Range(0, serials.Rows.Count).Select(r => (string)serials.GetValue("OnPor", r)).OrderBy(v => v));

            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "AutoSelect" } });
            // Auto Select changes the order held as the selector's resource; only rows with a
            // serial number count, and S-1 must be absent.
            var held = (IPickOrder)FormDataHolder.GetResource(selectorUid, "pOrderUdo");
            Assert.Equal(new[] { "S-2", "S-3" }, held.PickedItems.Where(p => !string.IsNullOrEmpty(p.U_SnDistNumber)).Select(p => p.U_SnDistNumber).OrderBy(v => v));

            // OK on the selector moves the pick order form into update mode, and pressing its "1"
            // saves.
            run.Invoke(null, new object[] { application, "press", new List<string> { selectorUid, "1" } });
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            Assert.Equal(new[] { "S-2|1|1|N", "S-3|1|1|N" },
                Rows("SELECT \"U_SnDistNumber\", CAST(\"U_Quantity\" AS integer), \"U_ReqItmLn\", \"U_Issued\" FROM \"@DORBEFEN_POR2\" WHERE \"DocEntry\" <> 90 ORDER BY \"U_SnDistNumber\""));
            form.Close();
            company.Disconnect();
        }
    }
}
