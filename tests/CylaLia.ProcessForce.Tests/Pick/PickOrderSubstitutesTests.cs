/*
 * Seeds a fresh database with a manufacturing order line, a substitute for its item and stock for
 * both items, then saves a pick order whose line points at that order line. The test loads the
 * pick order screen, finds the saved order and right-clicks its first required-items line. A
 * right-click handler chooses the substitute menu entry while the context menu is still up, and
 * the test then reads the rows that entry put into the form's Sub data table. The UI connection
 * must be set before the UI assembly is loaded and its events are registered, and the order must
 * be saved before the screen can find it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick order screen (menu DORBEFEN_24) on a database of its own: the substitute entry of a right
    /// click on a saved pick order's line from a manufacturing order (PickOrderContextMenuEventHandler.MenuEvents)
    /// opens the data selector with the line's item's substitute (its ratio 2 times the order line's 4,
    /// its stock in the line's warehouse) and the original item.
    /// </summary>
    public class PickOrderSubstitutesTests
    {
        [Fact]
        public void TheSubstituteEntryListsTheLinesSubstitutesAndItsItem()
        {
            // The database name belongs to this test alone, so the rows seeded below are the only
            // substitute data the menu can see.
            FreshDatabase.Make("sbo_test_pick_subst", "PickOrder", "ManufacturingOrder", "Substitute", "Configuration");
            foreach (string sql in new[] {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 7, 'PROD')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_WhsCode\", \"U_Result\") VALUES (7, 1, 1, 'PO-A', 'W24', 4)",
                "INSERT INTO \"@DORBEFEN_OSIT\" (\"Code\", \"Name\") VALUES ('PO-A', 'PO-A')",
                "INSERT INTO \"@DORBEFEN_SIT1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_SItemCode\", \"U_Ratio\", \"U_RplItm\") VALUES ('PO-A', 1, 1, 'PO-SUB', 2, 'Y')",
                "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\") VALUES ('PO-SUB', 'W24', 6), ('PO-A', 'W24', 0)" })
                using (var connection = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_pick_subst"))
                {
                    connection.Open();
                    using (var command = new Npgsql.NpgsqlCommand(sql, connection))
                        command.ExecuteNonQuery();
                }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The application goes into the holder before the UI assembly is loaded and its item
            // and menu events are registered.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "PO-A";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_BaseType = "999000001";
            order.RequiredItems.U_BaseEntry = 7;
            order.RequiredItems.U_BaseLineNo = 1;
            order.RequiredItems.U_PlannedQty = 3;
            // Add returns 0 on success; on failure the assertion shows the document's error text.
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            Assert.Equal("DORBEFEN_PickOrder", form.TypeEx);
            // The order number is typed and button 1 pressed only after this menu is activated,
            // and the OK mode check confirms the saved order was loaded.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            // The client's non-public Run command is reached by reflection so the test can raise a
            // right click and a menu choice by name.
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            ((Gui.Matrix)form.Items.Item("porRqIMtx").Specific).SelectRow(1, true, false);
            bool offered = false;
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // Only the before-action event of this form is handled, so the entry is chosen
                // while the context menu is up; bubble stays true so the client carries on with
                // the right click.
                if (!info.BeforeAction || info.FormUID != form.UniqueID)
                    return;
                offered = form.Menu.Exists("PickedItemsAddSubstituteID");
                if (offered)
                    run.Invoke(null, new object[] { application, "menu", new List<string> { "PickedItemsAddSubstituteID", form.UniqueID } });
            };
            // Subscribed only around the one right click, so the handler cannot act on later right
            // clicks in the same application.
            application.RightClickEvent += pick;
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "porRqIMtx", "rqIItCCol", "1" } });
            application.RightClickEvent -= pick;
            Assert.True(offered);
            Gui.DataTable substitutes = form.DataSources.DataTables.Item("Sub");
            // The substitute comes first, then the line's own item at ratio 1. ReqQty is the order
            // line's result times the ratio (4 × 2 = 8, 4 × 1 = 4), and InStock is each item's
            // OnHand in W24 (6 and 0).
            Assert.Equal(new[] { "PO-SUB|2|6|8", "PO-A|1|0|4" }, Enumerable.Range(0, substitutes.Rows.Count)
                .Select(r => substitutes.GetValue("SubCode", r) + "|" + substitutes.GetValue("Ratio", r) + "|" + substitutes.GetValue("InStock", r) + "|" + substitutes.GetValue("ReqQty", r)));
        }
    }
}
