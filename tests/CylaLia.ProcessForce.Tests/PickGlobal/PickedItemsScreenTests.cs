/*
 * Checks what the picked items screen lists for a saved pick order that is open on a pick order
 * form. The constructor creates its own database when it is missing and registers the pick order
 * object with five child tables. If the stored registration has a different number of children, it
 * is rebuilt. Each test connects the UI API, registers the event handlers, saves a pick order
 * through the document factory, and loads a bare form from PickOrderFormXml. It then copies the
 * order onto that form and sets the screen's public static fields before opening the screen
 * through FormDispatcher and reading matrix pitMtx.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PickGlobal
{
    /// <summary>
    /// The picked items screen (menu PickOrderPickedItemsForm, form DORBEFEN_POPIF) on a database of
    /// its own that holds the pick order object (DORBEFEN_PickOrder over @DORBEFEN_OPOR and its line
    /// tables). The screen is opened behind the licence check, as its menu entry would open it once
    /// the licence is granted, for the pick order open on another form.
    /// </summary>
    public class PickedItemsScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pickglobal";
        /// <summary>
        /// string.Format puts a uid suffix in place of {0}, giving form uid POR plus the suffix;
        /// the XML holds no other braces. The form declares the header and the first two line
        /// tables as data sources.
        /// </summary>
        const string PickOrderFormXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"POR{0}\" FormType=\"DORBEFEN_PickOrder\" title=\"Pick Order\">" +
            "<datasources><dbdatasources><action type=\"add\">" +
            "<datasource tablename=\"@DORBEFEN_OPOR\"/><datasource tablename=\"@DORBEFEN_POR1\"/><datasource tablename=\"@DORBEFEN_POR2\"/>" +
            "</action></dbdatasources></datasources>" +
            "</form></action></forms></Application>";
        readonly Company company;

        public PickedItemsScreenTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pickglobal'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pickglobal", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // The pick order object must have these five child tables. Their count decides below
            // whether an existing registration is kept.
            string[] children = { "DORBEFEN_POR1", "DORBEFEN_POR2", "DORBEFEN_POR3", "DORBEFEN_POR4", "DORBEFEN_POR5" };
            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            if (udo.GetByKey("DORBEFEN_PickOrder"))
            {
                // A registration with all five children ends the constructor early, skipping the
                // table and field steps too. One with any other count is removed and made again.
                if (udo.ChildTables.Count == children.Length) return;
                Assert.Equal(0, udo.Remove());
            }
            // The first two line tables and their fields are made only in the run that creates the
            // header table. POR2 gets five text fields, three numeric ones and a float quantity.
            if (AddTable("DORBEFEN_OPOR", BoUTBTableType.bott_Document))
            {
                AddTable("DORBEFEN_POR1", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_POR1", "ItemCode", BoFieldTypes.db_Alpha);
                AddTable("DORBEFEN_POR2", BoUTBTableType.bott_DocumentLines);
                foreach (string name in new[] { "ItemCode", "BnDistNumber", "SnDistNumber", "SnMnfNumber", "SnLotNumber" })
                    AddField("@DORBEFEN_POR2", name, BoFieldTypes.db_Alpha);
                foreach (string name in new[] { "LicPlateItemCode", "SnSysNumber", "ReqItmLn" })
                    AddField("@DORBEFEN_POR2", name, BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_POR2", "Quantity", BoFieldTypes.db_Float);
            }
            // POR3 to POR5 have no fields but are made before the object lists them as children.
            // AddTable skips any that already exist.
            foreach (string child in new[] { "DORBEFEN_POR3", "DORBEFEN_POR4", "DORBEFEN_POR5" })
                AddTable(child, BoUTBTableType.bott_DocumentLines);

            // A fresh metadata object is taken, so the new registration does not start from the
            // one read or removed above.
            udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            udo.Code = "DORBEFEN_PickOrder";
            udo.Name = "DORBEFEN_OPOR";
            udo.TableName = "DORBEFEN_OPOR";
            udo.ObjectType = BoUDOObjType.boud_Document;
            // The child collection starts with one row, so Add is called only from the second
            // child on: five children take four Add calls.
            for (int i = 0; i < children.Length; i++)
            {
                if (i > 0) udo.ChildTables.Add();
                udo.ChildTables.TableName = children[i];
            }
            Assert.Equal(0, udo.Add());
        }

        /// <summary>
        /// Returns true only when it creates the table, which the constructor uses to add the
        /// fields once.
        /// </summary>
        bool AddTable(string name, BoUTBTableType type)
        {
            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            if (table.GetByKey(name)) return false;
            table.TableName = name;
            table.TableDescription = name;
            table.TableType = type;
            Assert.Equal(0, table.Add());
            return true;
        }

        void AddField(string table, string name, BoFieldTypes type)
        {
            var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
            field.TableName = table;
            field.Name = name;
            field.Description = name;
            field.Type = type;
            // Text fields get size 50 and float fields the quantity subtype. A field named
            // ItemCode is set as U_ItemCode through the pick order API.
            if (type == BoFieldTypes.db_Alpha) field.EditSize = 50;
            if (type == BoFieldTypes.db_Float) field.SubType = BoFldSubTypes.st_Quantity;
            Assert.Equal(0, field.Add());
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void OnlyTheLinesPickedForTheChosenRequiredLineAreListed()
        {
            // The UI API is connected and its application stored in ConnectionHolder before the
            // handlers are registered and any form is loaded.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // A saved pick order: two required lines; two lines picked for the first (one by batch
            // without a licence plate, one on licence plate 12) and a serial picked for the second.
            var pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_PickOrder) as IPickOrder;
            foreach (string itemCode in new[] { "A", "B" })
            {
                pickOrder.RequiredItems.Add();
                pickOrder.RequiredItems.U_ItemCode = itemCode;
            }
            // Adds one picked line. A serial above 0 also gets the distribution number S- followed
            // by the serial; 0 leaves it empty.
            void Picked(string itemCode, int requiredLine, double quantity, int licencePlateItem, string batch, int serial)
            {
                pickOrder.PickedItems.Add();
                pickOrder.PickedItems.U_ItemCode = itemCode;
                pickOrder.PickedItems.U_ReqItmLn = requiredLine;
                pickOrder.PickedItems.U_Quantity = quantity;
                pickOrder.PickedItems.U_LicPlateItemCode = licencePlateItem;
                pickOrder.PickedItems.U_BnDistNumber = batch;
                pickOrder.PickedItems.U_SnSysNumber = serial;
                pickOrder.PickedItems.U_SnDistNumber = serial > 0 ? "S-" + serial : string.Empty;
            }
            Picked("A", 1, 2, -100, "B-1", 0);
            Picked("B", 2, 1, -100, string.Empty, 7);
            Picked("A", 1, 3, 12, "B-2", 0);
            // Add returns 0 on success; otherwise the API's error description becomes the
            // assertion message.
            Assert.True(pickOrder.Add() == 0, pickOrder.ErrorDescription);

            // Eight hex digits of a new GUID give each loaded form its own uid, so the loads in
            // one run do not share one.
            string uid = Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = string.Format(PickOrderFormXml, uid);
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.Form pickOrderForm = ConnectionHolder.Application.Forms.Item("POR" + uid);
            pickOrder.LoadToForm(pickOrderForm);

            Type screen = ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm");
            // Both fields are public and static, so they take a null target. They are set before
            // LoadForm opens the screen.
            screen.GetField("PickOrderFormUid").SetValue(null, pickOrderForm.UniqueID);
            screen.GetField("RequiredItemLineNo").SetValue(null, 1);
            Gui.Form form = FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();

            var matrix = (Gui.Matrix)form.Items.Item("pitMtx").Specific;
            Assert.Equal(2, matrix.RowCount);
            Assert.Equal("B-1", matrix.Columns.Item("srBtNoCol").Cells.Item(1).Value);
            // The batch pick with licence plate -100 shows N in isLpCol. The second row shows
            // plate item 12 and row number 2.
            Assert.Equal("N", matrix.Columns.Item("isLpCol").Cells.Item(1).Value);
            Assert.Equal("B-2", matrix.Columns.Item("srBtNoCol").Cells.Item(2).Value);
            Assert.Equal("12", matrix.Columns.Item("lpItCdCol").Cells.Item(2).Value);
            Assert.Equal("2", matrix.Columns.Item("rowNoCol").Cells.Item(2).Value);
        }

        [Fact]
        public void AnOpeningForAllRequiredLinesThatFindsNothingPickedLeavesTheNextToOneLine()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // A saved pick order with a line picked for each of its two required lines.
            var pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_PickOrder) as IPickOrder;
            for (int line = 1; line <= 2; line++)
            {
                pickOrder.RequiredItems.Add();
                pickOrder.RequiredItems.U_ItemCode = "R" + line;
                pickOrder.PickedItems.Add();
                pickOrder.PickedItems.U_ItemCode = "R" + line;
                pickOrder.PickedItems.U_ReqItmLn = line;
                pickOrder.PickedItems.U_Quantity = 1;
                pickOrder.PickedItems.U_LicPlateItemCode = -100;
                pickOrder.PickedItems.U_BnDistNumber = "B-R" + line;
            }
            Assert.True(pickOrder.Add() == 0, pickOrder.ErrorDescription);

            // First all required lines of a pick order form that holds nothing picked.
            Type screen = ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm");
            string uid = Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = string.Format(PickOrderFormXml, uid);
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            // This form is loaded but nothing is copied onto it, so the first opening finds no
            // picked lines.
            screen.GetField("PickOrderFormUid").SetValue(null, "POR" + uid);
            screen.GetField("ShowAll").SetValue(null, true);
            FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();

            // Then the first required line of the saved one.
            uid = Guid.NewGuid().ToString("N").Substring(0, 8);
            xml = string.Format(PickOrderFormXml, uid);
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.Form pickOrderForm = ConnectionHolder.Application.Forms.Item("POR" + uid);
            pickOrder.LoadToForm(pickOrderForm);
            screen.GetField("PickOrderFormUid").SetValue(null, pickOrderForm.UniqueID);
            screen.GetField("RequiredItemLineNo").SetValue(null, 1);
            Gui.Form form = FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();

            var matrix = (Gui.Matrix)form.Items.Item("pitMtx").Specific;
            Assert.Equal(1, matrix.RowCount);
            Assert.Equal("B-R1", matrix.Columns.Item("srBtNoCol").Cells.Item(1).Value);
        }
    }
}
