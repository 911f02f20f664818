/*
 * Checks what the pick order screen offers and opens on a right click of a line whose base points
 * to a manufacturing order, with an rclick on row 1 of the line matrix sent through the client's
 * non-public static Commands.Run reached by reflection. Each test saves such a pick order through
 * the object factory, loads it on the screen by its document number and hooks the application's
 * RightClickEvent. The first test reads the form's menu in the before-action event, and the second
 * activates the goods issue menu item there and checks the window that opens.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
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
    /// The pick order screen (menu DORBEFEN_24) on a database of its own with 001's pick order object:
    /// a saved pick order whose line comes from a manufacturing order, found on the screen, offers on a
    /// right click of that line the goods issue for production, not the delivery (PickOrderContextMenuInitializer
    /// and the pick order's output documents).
    /// </summary>
    public class PickOrderContextMenuTests
    {
        [Fact]
        public void ARightClickOnAProductionPickOrderOffersItsGoodsIssueAndNoDelivery()
        {
            FreshDatabase.Make("sbo_test_pick_order_menu", "PickOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "PO-A";
            order.RequiredItems.U_DocType = "60";
            // No manufacturing order row is seeded in this test; only the line's base type and
            // base entry are set.
            order.RequiredItems.U_BaseType = "999000001";
            order.RequiredItems.U_BaseEntry = 7;
            order.RequiredItems.U_PlannedQty = 3;
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            Assert.Equal("DORBEFEN_PickOrder", form.TypeEx);
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            // goodsIssueOffered starts false and deliveryOffered true, so if the handler never
            // sees a before action, both assertions fail.
            bool goodsIssueOffered = false, deliveryOffered = true;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // The out parameter must be set on every path, including the early return; true
                // lets the event go on.
                bubble = true;
                if (!info.BeforeAction)
                    return;
                goodsIssueOffered = form.Menu.Exists("DORBEFEN_PickListAddGIssueDocumentMOR");
                deliveryOffered = form.Menu.Exists("DORBEFEN_PickListAddDeliveryDocument");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "porRqIMtx", "rqIItCCol", "1" } });

            Assert.True(goodsIssueOffered);
            Assert.False(deliveryOffered);
        }

        [Fact]
        public void TheGoodsIssueForProductionOffersTheSeriesOfItsManufacturingOrdersBranch()
        {
            const string database = "sbo_test_pick_order_branch";
            // The ManufacturingOrder tables are created as well, so the @DORBEFEN_OMOR row below
            // can be inserted.
            FreshDatabase.Make(database, "PickOrder", "ManufacturingOrder");
            // Branches in use: the goods issue's own series belongs to branch 1, series 962 to branch 2,
            // the branch of warehouse W2 and so of manufacturing order 7.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                using (var insert = new NpgsqlCommand(@"UPDATE ""OADM"" SET ""MltpBrnchs"" = 'Y';
                    UPDATE ""NNM1"" SET ""BPLId"" = 1 WHERE ""ObjectCode"" = '60';
                    INSERT INTO ""NNM1"" (""Series"", ""SeriesName"", ""ObjectCode"", ""BPLId"") VALUES (962, 'GI-B2', '60', 2);
                    INSERT INTO ""OWHS"" (""WhsCode"", ""WhsName"", ""BPLid"") VALUES ('W2', 'Branch 2', 2);
                    INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_Warehouse"") VALUES (7, 7, 'W2')", db))
                    insert.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "PO-A";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_BaseType = "999000001";
            // Base entry 7 is the manufacturing order row inserted above, whose warehouse W2
            // belongs to branch 2.
            order.RequiredItems.U_BaseEntry = 7;
            order.RequiredItems.U_PlannedQty = 3;
            Assert.True(order.Add() == 0, order.ErrorDescription);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // The menu item is activated only in the before action of this form's right click,
                // so right clicks on other forms are left alone.
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    application.ActivateMenuItem("DORBEFEN_PickListAddGIssueDocumentMOR");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "porRqIMtx", "rqIItCCol", "1" } });

            Gui.Form window = application.Forms.ActiveForm;
            // The expected series follows base entry 7 to warehouse W2, then to branch 2 and to
            // series 962, the only series for object code 60 in that branch, since the existing
            // ones were moved to branch 1.
            Assert.Equal("DORBEFEN_DCF", window.TypeEx);
            Assert.Equal("962", window.DataSources.UserDataSources.Item("DSerDS").ValueEx);
        }
    }
}
