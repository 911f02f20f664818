/*
 * Checks which manufacturing orders the sales order handler returns for one sales order, on a
 * PostgreSQL database of its own. The constructor creates that database if it is missing and
 * connects the company. It creates the header table and the sales order line table with their user
 * fields on the first run only, and empties both tables on every run. The test inserts two orders,
 * calls the handler's public static method by reflection for sales order 40, and reads the
 * returned rows' public fields by name.
 */
using System;
using System.Collections;
using System.Reflection;
using CylaLia.Core.Connection;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The manufacturing orders that the sales order screen's handler lists for a sales order
    /// (SalesOrderEventHandler.GetAssignedManufacturingOrders), on a database of its own that holds
    /// the manufacturing order header (@DORBEFEN_OMOR) and its sales order lines (@DORBEFEN_MOR6).
    /// </summary>
    public class SalesOrderAssignedManufacturingOrdersTests : IDisposable
    {
        /// <summary>
        /// The constructor puts this value into SBO_DI_CONNECTION before the company is created,
        /// and Sql opens it for the raw inserts and deletes.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pick";
        readonly Company company;

        public SalesOrderAssignedManufacturingOrdersTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // CREATE DATABASE is sent over a connection to the postgres maintenance database,
            // because the test database may not exist yet. It runs only when pg_database has no
            // row with that name, so later runs reuse the database and rely on the deletes below
            // to start empty.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pick'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pick", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success; any other code fails the test before any table is
            // touched.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // AddTable returns false when the table already exists, so the fields are added only
            // in the run that creates it. The DI API takes the table name without the @ that the
            // field metadata and SQL use.
            if (AddTable("DORBEFEN_OMOR", BoUTBTableType.bott_Document))
            {
                AddField("@DORBEFEN_OMOR", "ItemCode", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_OMOR", "Description", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_OMOR", "Status", BoFieldTypes.db_Alpha);
                AddField("@DORBEFEN_OMOR", "Quantity", BoFieldTypes.db_Float);
                AddField("@DORBEFEN_OMOR", "RequiredDate", BoFieldTypes.db_Date);
            }
            if (AddTable("DORBEFEN_MOR6", BoUTBTableType.bott_DocumentLines))
            {
                AddField("@DORBEFEN_MOR6", "DocEntry", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_MOR6", "LineNo", BoFieldTypes.db_Numeric);
                AddField("@DORBEFEN_MOR6", "IsViaMRP", BoFieldTypes.db_Alpha);
            }
            // Both tables are emptied on every run, the line table first, so each test sees only
            // the rows it inserts.
            Sql("DELETE FROM \"@DORBEFEN_MOR6\"");
            Sql("DELETE FROM \"@DORBEFEN_OMOR\"");
        }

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
            // Text fields get a size of 50 and float fields the quantity subtype. A field named
            // ItemCode becomes column U_ItemCode, as the inserts show.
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

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void OnlyTheOrdersMadeForTheSalesOrdersLinesAreListed()
        {
            // Order 5 (DocNum 105) was made for lines 1 and 3 of sales order 40, order 6 for a line
            // of sales order 41.
            Sql("INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Description\", \"U_Status\", \"U_Quantity\", \"U_RequiredDate\") VALUES " +
                "(5, 105, 'FG-1', 'Finished good', 'RL', 12.5, '2026-12-20'), (6, 106, 'FG-2', 'Other good', 'PL', 1, '2026-12-21')");
            // U_DocEntry and U_LineNo hold the sales order and its line. The second line of order
            // 5 has IsViaMRP N and is still expected below, so that flag does not narrow the list.
            Sql("INSERT INTO \"@DORBEFEN_MOR6\" (\"DocEntry\", \"LineId\", \"U_DocEntry\", \"U_LineNo\", \"U_IsViaMRP\") VALUES " +
                "(5, 1, 40, 1, 'Y'), (5, 2, 40, 3, 'N'), (6, 1, 41, 0, 'N')");

            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            Type handler = ui.GetType("CylaLia.ProcessForce.UI.Events.SAP.SalesOrder.SalesOrderEventHandler");
            // GetMethod without binding flags finds only public methods, and Invoke with a null
            // target needs a static one. The result is read as an IList.
            var rows = (IList)handler.GetMethod("GetAssignedManufacturingOrders").Invoke(null, new object[] { 40 });

            // Order 6's only line points to sales order 41, so just order 5's two lines come back.
            Assert.Equal(2, rows.Count);
            object first = rows[0], second = rows[1];
            Type row = first.GetType();
            // Reads a public instance field by name from the first row's type, which the second
            // row is read with too.
            object Field(object o, string name) => row.GetField(name).GetValue(o);
            Assert.Equal(5, Field(first, "DocEntry"));
            Assert.Equal(105, Field(first, "DocNum"));
            Assert.Equal("FG-1", Field(first, "ItemCode"));
            Assert.Equal("Finished good", Field(first, "ItemName"));
            Assert.Equal("RL", Field(first, "MORStatus"));
            // The planned quantity comes from the header's U_Quantity and the item name from its
            // U_Description.
            Assert.Equal(12.5, Field(first, "MORPlannedQuantity"));
            Assert.Equal(new DateTime(2026, 12, 20), Field(first, "MORRequiredDate"));
            // Rows come in sales order line order, 1 then 3, while RowNo counts them from 1. So
            // the second row has RowNo 2 but line number 3.
            Assert.Equal(1, Field(first, "SalesOrderLineNumber"));
            Assert.Equal(3, Field(second, "SalesOrderLineNumber"));
            Assert.Equal(1, Field(first, "RowNo"));
            Assert.Equal(2, Field(second, "RowNo"));
        }
    }
}
