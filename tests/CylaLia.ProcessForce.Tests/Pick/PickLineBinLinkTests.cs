// The pick order and pick receipt screens (menus DORBEFEN_24, DORBEFEN_53): the bin allocation link of a line
// (column rqBinAlloc) of an item managed by neither batches nor serials opens the bin allocations screen.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// Each test makes its own database, adds a pick document through the API, finds it on its
    /// screen by document number and follows the bin link of one of its lines.
    /// </summary>
    public class PickLineBinLinkTests
    {
        static Gui.Application Open(Company company)
        {
            // Common rows: POP27, managed by neither batches nor serials, and bin-enabled
            // warehouse W27. Bin 21 (W27-A) holds 5 of the item.
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\", \"ManSerNum\") VALUES ('POP27', 'Plain item', 'N', 'N')");
            rs.DoQuery("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('W27', 'Stores', 'Y')");
            rs.DoQuery("INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (21, 'W27-A', 'W27')");
            rs.DoQuery("INSERT INTO \"OIBQ\" (\"AbsEntry\", \"ItemCode\", \"BinAbs\", \"OnHandQty\", \"WhsCode\") VALUES (1, 'POP27', 21, 5, 'W27')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // As with the data window, the application is set and the UI assembly loaded before
            // the add-on's handlers are registered.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        static Gui.Form Link(Gui.Application application, Gui.Form form, string matrix)
        {
            // The link arrow the user clicks is the line's column of that name (the stand-in raises the event for any name).
            Assert.Equal(Gui.BoFormItemTypes.it_LINKED_BUTTON, ((Gui.Matrix)form.Items.Item(matrix).Specific).Columns.Item("rqBinAlloc").Type);
            // Raises the link event on row 1 through the non-public Commands.Run found by
            // reflection.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, matrix, "rqBinAlloc", "1" } });
            // The pick screen keeps the UID of the screen it opened in its AssgForm user data
            // source, so that value locates the bin screen.
            return application.Forms.Item(form.DataSources.UserDataSources.Item("AssgForm").Value);
        }

        [Fact]
        public void TheOrderLinesBinLinkOpensTheBinAllocationsOfAPlainItem()
        {
            Company company = FreshDatabase.Make("sbo_test_pick_pobin", "PickOrder", "Configuration");
            Gui.Application application = Open(company);
            // CreateDocument returns the object used to add pick order rows through the API.
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "POP27";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_SrcWhsCode = "W27";
            order.RequiredItems.U_PlannedQty = 2;
            order.RequiredItems.U_PickedQty = 2;
            // Add returns 0 on success, otherwise ErrorDescription is shown in the failure
            // message.
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            // Find mode, then the new order's DocNum and button 1, loads the order on the screen.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            Gui.Form bins = Link(application, form, "porRqIMtx");
            Assert.Equal("POBinAlloc", bins.TypeEx);
            // W27-A is the bin seeded with POP27's stock, and it fills the allocation table's
            // first row.
            Assert.Equal("W27-A", bins.DataSources.DataTables.Item("dtBinAlloc").GetValue("Bin", 0));
            bins.Close();
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void TheOrderLinesBinAllocationsCompleteTheLinkedLineBehindALineWithoutBins()
        {
            // The first line's warehouse has no bins, so the screen's first row is the second line: its OK
            // puts what is left of the second line's picked quantity on its warehouse's default bin.
            Company company = FreshDatabase.Make("sbo_test_pick_poline", "PickOrder", "Configuration");
            Gui.Application application = Open(company);
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // W28 is not bin-enabled. W27 gets a second bin, W27-B (22), which becomes W27's
            // default bin.
            rs.DoQuery("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('W28', 'Floor', 'N')");
            rs.DoQuery("INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (22, 'W27-B', 'W27')");
            rs.DoQuery("UPDATE \"OWHS\" SET \"DftBinAbs\" = 22 WHERE \"WhsCode\" = 'W27'");
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "POP27";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_SrcWhsCode = "W28";
            order.RequiredItems.U_PlannedQty = 2;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "POP27";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_SrcWhsCode = "W27";
            order.RequiredItems.U_PlannedQty = 2;
            order.RequiredItems.U_PickedQty = 2;
            order.PickedItems.Add();
            order.PickedItems.U_ItemCode = "POP27";
            order.PickedItems.U_Quantity = 2;
            order.PickedItems.U_Issued = "N";
            order.PickedItems.U_ReqItmLn = 2;
            Assert.True(order.Add() == 0, order.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The link goes on row 2, the W27 line. The screen's first row still shows W27-A.
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "porRqIMtx", "rqBinAlloc", "2" } });
            Gui.Form bins = application.Forms.Item(form.DataSources.UserDataSources.Item("AssgForm").Value);
            Assert.Equal("W27-A", bins.DataSources.DataTables.Item("dtBinAlloc").GetValue("Bin", 0));
            // Allocates 1 on the bin screen's row 1 (W27-A), presses OK there, then presses button
            // 1 on the pick order to save it.
            run.Invoke(null, new object[] { application, "cell", new List<string> { bins.UniqueID, "mtxBins", "Alloc", "1", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { bins.UniqueID, "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            // Bin rows are ordered by bin entry, and rows with bin 0 are skipped, which gives one
            // deterministic string.
            rs.DoQuery("SELECT STRING_AGG(A.\"U_BinAbsEntry\" || '|' || CAST(A.\"U_Quantity\" AS integer), ' ' ORDER BY A.\"U_BinAbsEntry\") AS \"Bins\" FROM \"@DORBEFEN_POR5\" A WHERE A.\"U_BinAbsEntry\" <> 0");
            // 1 on bin 21 as allocated. The other 1 of the 2 picked goes to W27's default bin 22.
            Assert.Equal("21|1 22|1", rs.Fields.Item("Bins").Value);
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void TheReceiptLinesBinLinkOpensTheBinAllocationsOfAPlainItem()
        {
            // The receipt screen's setup also needs OITB's user fields and the item details,
            // manufacturing order and QC test objects.
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_pick_prbin", new[] { "OITB" }, "PickReceipt", "ItemDetails", "Configuration", "ManufacturingOrder", "QualityControl.QualityControlTest");
            Gui.Application application = Open(company);
            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            receipt.RequiredItems.Add();
            receipt.RequiredItems.U_ItemCode = "POP27";
            // A pick receipt line names a destination warehouse where an order line names a source
            // warehouse.
            receipt.RequiredItems.U_DstWhsCode = "W27";
            receipt.RequiredItems.U_PlannedQty = 2;
            receipt.RequiredItems.U_PickedQty = 2;
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = receipt.DocNum.ToString();
            form.Items.Item("1").Click();
            Gui.Form bins = Link(application, form, "preRqIMtx");
            // The receipt's link opens a bin screen of a different form type from the order's
            // POBinAlloc.
            Assert.Equal("CT_BinAllocReceipt", bins.TypeEx);
            bins.Close();
            form.Close();
            company.Disconnect();
        }
    }
}
