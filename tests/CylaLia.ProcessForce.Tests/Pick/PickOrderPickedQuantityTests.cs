/*
 * Creates the pick order object's tables, fields and registration through the DI metadata objects
 * when the object is not yet registered, and seeds one batch item and one serial item. The test
 * saves a pick order with required lines and picked batch and serial rows, then reloads it by
 * DocEntry. It attaches the order to a bare form under the resource key "pOrderUdo" and calls the
 * UI helper by reflection to recount. The constructor runs before the test and Dispose disconnects
 * afterwards. The test checks each required line's picked quantity on the same order object.
 */
using System;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick order's picked quantities recounted from its picked batches and serials
    /// (PickOrderHelper.UpdatePickedQtyOnPickOrder, as the batch and serial selectors call it), on a
    /// database of its own that holds the pick order object (DORBEFEN_PickOrder over @DORBEFEN_OPOR
    /// and its line tables).
    /// </summary>
    public class PickOrderPickedQuantityTests : IDisposable
    {
        /// <summary>
        /// The DI layer gets this string through the environment variable, so the Company and the
        /// direct SQL work on the same database.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pickorder_qty";
        /// <summary>
        /// Form XML with no items; {0} takes a random suffix, so each run gets a unique form ID.
        /// </summary>
        const string FormXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"POQ{0}\" FormType=\"DORBEFEN_POrdBtchSel\" title=\"Batches\">" +
            "</form></action></forms></Application>";
        readonly Company company;

        /// <summary>
        /// Creates the database through the postgres maintenance database if it is missing, then
        /// connects; a failed connect fails the test here.
        /// </summary>
        public PickOrderPickedQuantityTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pickorder_qty'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pickorder_qty", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // Child table order for the registration; the first entry is set on the collection's
            // existing row, and each later one calls Add first.
            string[] children = { "DORBEFEN_POR1", "DORBEFEN_POR2", "DORBEFEN_POR3", "DORBEFEN_POR5" };
            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            // All metadata is created only when the object is missing, so a rerun on an existing
            // database skips it; AddField has no existence check of its own.
            if (!udo.GetByKey("DORBEFEN_PickOrder"))
            {
                // Tables are named without "@", while fields address the stored table with the "@"
                // prefix.
                AddTable("DORBEFEN_OPOR", BoUTBTableType.bott_Document);
                AddTable("DORBEFEN_POR1", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_POR1", "ItemCode", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_POR1", "PickedQty", BoFieldTypes.db_Float);
                AddTable("DORBEFEN_POR2", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_POR2", "ItemCode", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_POR2", "BnDistNumber", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_POR2", "SnDistNumber", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_POR2", "ReqItmLn", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_POR2", "Quantity", BoFieldTypes.db_Float);
                AddField("@DORBEFEN_POR2", "Issued", BoFieldTypes.db_Alpha);
                AddTable("DORBEFEN_POR3", BoUTBTableType.bott_DocumentLines);
                AddTable("DORBEFEN_POR5", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_POR5", "BinAbsEntry", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_POR5", "SnAndBnLine", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_POR5", "Quantity", BoFieldTypes.db_Float);

                // A new metadata object is taken for the registration rather than reusing the one
                // used for the lookup.
                udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                udo.Code = "DORBEFEN_PickOrder";
                udo.Name = "DORBEFEN_OPOR";
                udo.TableName = "DORBEFEN_OPOR";
                udo.ObjectType = BoUDOObjType.boud_Document;
                for (int i = 0; i < children.Length; i++)
                {
                    if (i > 0) udo.ChildTables.Add();
                    udo.ChildTables.TableName = children[i];
                }
                Assert.Equal(0, udo.Add());
            }

            // PO-B is managed by batches, PO-S by serial numbers.
            Sql("DELETE FROM \"OITM\" WHERE \"ItemCode\" LIKE 'PO-%'");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\", \"ManSerNum\") VALUES ('PO-B', 'Batch item', 'Y', 'N'), ('PO-S', 'Serial item', 'N', 'Y')");
        }

        /// <summary>
        /// Returns false without change when the table exists; otherwise adds it, asserts success
        /// and returns true.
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

        /// <summary>
        /// Alpha fields get a size of 50 and float fields the quantity subtype; a failed add fails
        /// the test.
        /// </summary>
        void AddField(string table, string name, BoFieldTypes type)
        {
            var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
            field.TableName = table;
            field.Name = name;
            field.Description = name;
            field.Type = type;
            if (type == BoFieldTypes.db_Alpha) field.EditSize = 50;
            if (type == BoFieldTypes.db_Float) field.SubType = BoFldSubTypes.st_Quantity;
            Assert.Equal(0, field.Add());
        }

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs after each test, because xUnit disposes the test class instance.
        /// </summary>
        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void LinesNotPickedYetGetTheQuantityOfTheirOpenBatchesAndSerials()
        {
            // The helper takes a form, so the UI connection is needed even though no screen is
            // driven.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();

            // A saved pick order: line 1 of PO-B, line 2 of PO-S, both not picked yet, and line 3 of
            // PO-S already picked 5. Line 1 has batches of 4, 3 (issued) and 2; line 2 serials
            // S-1, S-2 and S-3 (issued); line 3 one serial.
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            foreach (var line in new[] { Tuple.Create("PO-B", 0d), Tuple.Create("PO-S", 0d), Tuple.Create("PO-S", 5d) })
            {
                order.RequiredItems.Add();
                order.RequiredItems.U_ItemCode = line.Item1;
                order.RequiredItems.U_PickedQty = line.Item2;
            }
            // Adds a picked row tied to a required line through U_ReqItmLn; a batch row leaves the
            // serial null, and a serial row leaves the batch null.
            void Picked(string itemCode, int requiredLine, string batch, string serial, double quantity, string issued)
            {
                order.PickedItems.Add();
                order.PickedItems.U_ItemCode = itemCode;
                order.PickedItems.U_ReqItmLn = requiredLine;
                order.PickedItems.U_BnDistNumber = batch;
                order.PickedItems.U_SnDistNumber = serial;
                order.PickedItems.U_Quantity = quantity;
                order.PickedItems.U_Issued = issued;
            }
            Picked("PO-B", 1, "B-1", null, 4, "N");
            Picked("PO-B", 1, "B-2", null, 3, "Y");
            Picked("PO-B", 1, "B-3", null, 2, "N");
            Picked("PO-S", 2, null, "S-1", 1, "N");
            Picked("PO-S", 2, null, "S-2", 1, "N");
            Picked("PO-S", 2, null, "S-3", 1, "Y");
            Picked("PO-S", 3, null, "S-4", 1, "N");
            Assert.True(order.Add() == 0, order.ErrorDescription);
            int docEntry = order.DocEntry;
            // Reloading by DocEntry gives the helper the order as read back from the database.
            order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            Assert.Equal(0, order.GetByKey(docEntry));

            string uid = Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = string.Format(FormXml, uid);
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.Form form = ConnectionHolder.Application.Forms.Item("POQ" + uid);
            // The asserts read this same object afterwards, so the recount is expected to change
            // the order in place.
            FormDataHolder.SetResource(form.UniqueID, "pOrderUdo", order);

            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            Type helper = ui.GetType("CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper");
            // The enum lives in the UI assembly, so its "All" value is parsed by name.
            object all = Enum.Parse(ui.GetType("CylaLia.ProcessForce.UI.Events.Helpers.UpdatePickItemsType"), "All");
            helper.GetMethod("UpdatePickedQtyOnPickOrder").Invoke(null, new[] { form, all });

            Assert.Equal(new[] { 6d, 2d, 5d }, order.RequiredItems.Select(l => l.U_PickedQty).ToArray());
        }
    }
}
