/*
 * Checks that choosing a required line on the batch creator's grid and running
 * PickReceiptHelper.CreateDefaultBinAllocationsForBatchItems gives that line's picked batches
 * without a bin the item's default bin, and keeps an allocation that already exists. The
 * constructor runs before each test, as xUnit makes a new instance per test. It makes sure a
 * PostgreSQL database of its own exists, connects a SAPbobsCOM Company to it, registers the pick
 * receipt object with its header and four line tables when that object is missing, and reseeds a
 * bin warehouse with default bins on three levels. The test then saves a receipt through the API
 * and reloads it. It builds a minimal batches form in the UI, hands that form the receipt as a
 * resource and calls the helper through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick receipt's default bin allocations of a batch line (PickReceiptHelper.
    /// CreateDefaultBinAllocationsForBatchItems, for the line chosen on the batch creator's grid),
    /// on a database of its own that holds the pick receipt object (DORBEFEN_PickReceipt over
    /// @DORBEFEN_OPRE and its line tables).
    /// </summary>
    public class PickReceiptDefaultBinAllocationTests : IDisposable
    {
        /// <summary>
        /// Every Sql call and the environment variable set in the constructor use this database,
        /// which is created on first use.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pickreceipt";
        /// <summary>
        /// Markup for LoadBatchActions: {0} takes a fresh suffix, giving the form UID PRB plus that
        /// suffix, and the form declares only two data tables, dtPickItms with a numeric LineNum
        /// and an empty dtBatches.
        /// </summary>
        const string FormXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"PRB{0}\" FormType=\"DORBEFEN_PRBatches\" title=\"Batches\">" +
            "<datasources><DataTables>" +
            "<DataTable Uid=\"dtPickItms\"><Columns><Column Uid=\"LineNum\" Type=\"2\" MaxLength=\"0\"/></Columns></DataTable>" +
            "<DataTable Uid=\"dtBatches\"><Columns><Column Uid=\"BatchId\" Type=\"1\" MaxLength=\"50\"/></Columns></DataTable>" +
            "</DataTables></datasources>" +
            "</form></action></forms></Application>";
        /// <summary>
        /// Connected in the constructor and disconnected in Dispose; the metadata helpers create
        /// their business objects from it.
        /// </summary>
        readonly Company company;

        public PickReceiptDefaultBinAllocationTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // CREATE DATABASE runs over a connection to the postgres database because the test
            // database may not exist yet; the pg_database lookup makes it run only when the
            // database is missing.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pickreceipt'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pickreceipt", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success, so any other code fails setup before any metadata is
            // touched.
            Assert.Equal(0, company.Connect());
            // The connected Company goes into ConnectionHolder with the application left null; the
            // test sets ConnectionHolder.Application itself once the UI is connected.
            ConnectionHolder.Initialize(null, company);

            string[] children = { "DORBEFEN_PRE1", "DORBEFEN_PRE2", "DORBEFEN_PRE3", "DORBEFEN_PRE4" };
            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            // Tables, fields and the object are created only while DORBEFEN_PickReceipt is not
            // registered, so later runs reuse the schema; AddField asserts on every Add and is
            // reached only on this first pass.
            if (!udo.GetByKey("DORBEFEN_PickReceipt"))
            {
                // Table names go in without the @ prefix here, while the field calls below address
                // the same tables with it.
                AddTable("DORBEFEN_OPRE", BoUTBTableType.bott_Document);
                AddTable("DORBEFEN_PRE1", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_PRE1", "ItemCode", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_PRE1", "DstWhsCode", BoFieldTypes.db_Alpha);
                AddTable("DORBEFEN_PRE2", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_PRE2", "ItemCode", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_PRE2", "BnDistNumber", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_PRE2", "ReqItmLn", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_PRE2", "Quantity", BoFieldTypes.db_Float);
                AddTable("DORBEFEN_PRE3", BoUTBTableType.bott_DocumentLines);
                AddTable("DORBEFEN_PRE4", BoUTBTableType.bott_DocumentLines);
                AddField("@DORBEFEN_PRE4", "BinAbsEntry", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_PRE4", "SnAndBnLine", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_PRE4", "Quantity", BoFieldTypes.db_Float);

                udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                udo.Code = "DORBEFEN_PickReceipt";
                udo.Name = "DORBEFEN_OPRE";
                udo.TableName = "DORBEFEN_OPRE";
                udo.ObjectType = BoUDOObjType.boud_Document;
                // The first child is set on the entry that ChildTables already holds, and each
                // later child needs Add first, so four children take three Add calls.
                for (int i = 0; i < children.Length; i++)
                {
                    if (i > 0) udo.ChildTables.Add();
                    udo.ChildTables.TableName = children[i];
                }
                Assert.Equal(0, udo.Add());
            }

            // Warehouse W-BIN manages bins (default bin 3); the item group 100 has bin 5 there, item
            // PR-B1 has its own default bin 7 there, item PR-B2 none.
            Sql("DELETE FROM \"OITW\" WHERE \"ItemCode\" LIKE 'PR-B%'");
            // Rows are deleted before the inserts below so that every run against the reused
            // database starts from the same seed.
            Sql("DELETE FROM \"OITM\" WHERE \"ItemCode\" LIKE 'PR-B%'");
            Sql("DELETE FROM \"OWHS\" WHERE \"WhsCode\" = 'W-BIN'");
            Sql("DELETE FROM \"OIGW\" WHERE \"WhsCode\" = 'W-BIN'");
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\", \"DftBinAbs\") VALUES ('W-BIN', 'Bins', 'Y', 3)");
            Sql("INSERT INTO \"OIGW\" (\"ItmsGrpCod\", \"WhsCode\", \"DftBinAbs\") VALUES (100, 'W-BIN', 5)");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ItmsGrpCod\") VALUES ('PR-B1', 'Batch item', 100), ('PR-B2', 'Other batch item', 100)");
            Sql("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"DftBinAbs\") VALUES ('PR-B1', 'W-BIN', 7), ('PR-B2', 'W-BIN', NULL)");
        }

        /// <summary>
        /// Returns false and changes nothing when the table already exists, or true after a
        /// successful Add.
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
            // Alpha fields get size 50 for the codes, and float fields get the quantity subtype
            // for the quantities the test writes.
            if (type == BoFieldTypes.db_Alpha) field.EditSize = 50;
            if (type == BoFieldTypes.db_Float) field.SubType = BoFldSubTypes.st_Quantity;
            Assert.Equal(0, field.Add());
        }

        /// <summary>
        /// Opens a new connection to the test database for each statement and runs it without
        /// parameters and without reading a result.
        /// </summary>
        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Each test instance disconnects the Company it connected in its constructor.
            company.Disconnect();
        }

        [Fact]
        public void TheChosenLinesPickedBatchesWithoutABinGetTheItemsDefaultBin()
        {
            // The helper works on a UI form, so the test also connects the UI API and publishes
            // its application through ConnectionHolder.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();

            // A saved receipt: line 1 of PR-B1 and line 2 of PR-B2 into W-BIN; two batches picked
            // for line 1, the second already in bin 9, and one for line 2.
            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            foreach (string itemCode in new[] { "PR-B1", "PR-B2" })
            {
                receipt.RequiredItems.Add();
                receipt.RequiredItems.U_ItemCode = itemCode;
                receipt.RequiredItems.U_DstWhsCode = "W-BIN";
            }
            // Adds one picked batch row bound to a required line; the three calls give picked rows
            // 1, 2 and 3 in call order, and U_SnAndBnLine refers to those numbers.
            void Picked(string itemCode, int requiredLine, string batch, double quantity)
            {
                receipt.PickedItems.Add();
                receipt.PickedItems.U_ItemCode = itemCode;
                receipt.PickedItems.U_ReqItmLn = requiredLine;
                receipt.PickedItems.U_BnDistNumber = batch;
                receipt.PickedItems.U_Quantity = quantity;
            }
            Picked("PR-B1", 1, "B-1", 4);
            Picked("PR-B1", 1, "B-2", 6);
            Picked("PR-B2", 2, "B-3", 1);
            // Picked row 2, batch B-2, is already allocated to bin 9 with all 6 of its quantity.
            receipt.BinAllocations.Add();
            receipt.BinAllocations.U_BinAbsEntry = 9;
            receipt.BinAllocations.U_SnAndBnLine = 2;
            receipt.BinAllocations.U_Quantity = 6;
            // The error description is the assertion message, so a failed Add shows its reason.
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);
            int docEntry = receipt.DocEntry;
            // The receipt is read back by DocEntry so the helper works on the stored lines and not
            // on the object that was filled in.
            receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            Assert.Equal(0, receipt.GetByKey(docEntry));

            // A random eight-character suffix gives each run its own form UID.
            string uid = Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = string.Format(FormXml, uid);
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.Form form = ConnectionHolder.Application.Forms.Item("PRB" + uid);
            Gui.DataTable lines = form.DataSources.DataTables.Item("dtPickItms");
            lines.Rows.Add();
            lines.SetValue("LineNum", 0, 1);
            // The receipt is handed to the form as its pOrderUdo resource, keyed by the form's
            // UID.
            FormDataHolder.SetResource(form.UniqueID, "pOrderUdo", receipt);

            // The helper type is resolved by name through reflection, and its static method is
            // invoked with a null target, the form and grid row 0.
            Type helper = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper");
            helper.GetMethod("CreateDefaultBinAllocationsForBatchItems").Invoke(null, new object[] { form, 0 });

            // Each allocation becomes a (picked row, bin, quantity) tuple, sorted by picked row so
            // the stored order does not matter.
            var allocations = receipt.BinAllocations.Select(a => Tuple.Create(a.U_SnAndBnLine, a.U_BinAbsEntry, a.U_Quantity)).OrderBy(a => a.Item1).ToList();
            Assert.Equal(new[] { Tuple.Create(1, 7, 4d), Tuple.Create(2, 9, 6d) }, allocations);
        }
    }
}
