/*
 * Sets up the relations table and its rows, then checks which links the schedule results handler
 * collects among a set of shown orders. The constructor makes sure the PostgreSQL database exists,
 * connects a DI Company and stores it in ConnectionHolder. It creates the @DORBEFEN_OMAR user
 * table and its fields only when they are missing, and refills the rows each time. The test builds
 * three orders in memory and calls the handler's non-public GetAllRelationsRecursive with them and
 * an empty list, then reads the relations it added. xUnit builds a new instance for each test, so
 * each test connects in the constructor and disconnects in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The schedule results screen's handler (MORScheduleResultsEventHandler) gathering the links
    /// among the orders it shows: a suborder's link to its parent order, then the relations
    /// (@DORBEFEN_OMAR) whose both ends are shown, each pair once.
    /// </summary>
    public class ScheduleResultsRelationsTests : IDisposable
    {
        /// <summary>
        /// Used both for the SBO_DI_CONNECTION variable and for the direct fill below.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_mo";
        readonly Company company;

        public ScheduleResultsRelationsTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // The database is created only when pg_database has no row for it, because CREATE
                // DATABASE fails on a name that already exists.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_mo'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_mo", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            // GetByKey takes the table name without the "@", while the fields address the same
            // table with it.
            if (!table.GetByKey("DORBEFEN_OMAR"))
            {
                table.TableName = "DORBEFEN_OMAR";
                table.TableDescription = "Manufacturing Relations";
                table.TableType = BoUTBTableType.bott_NoObject;
                Assert.Equal(0, table.Add());
                foreach (var (name, type) in new[] { ("ItemCode", BoFieldTypes.db_Alpha), ("Revision", BoFieldTypes.db_Alpha),
                    ("Quantity", BoFieldTypes.db_Float), ("ParentDocEntry", BoFieldTypes.db_Numeric), ("ParentLineNum", BoFieldTypes.db_Numeric),
                    ("ChildDocEntry", BoFieldTypes.db_Numeric), ("ChildLineNum", BoFieldTypes.db_Numeric), ("ChildType", BoFieldTypes.db_Alpha) })
                {
                    var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                    field.TableName = "@DORBEFEN_OMAR";
                    field.Name = name;
                    field.Description = name;
                    field.Type = type;
                    // Alpha fields get an edit size of 50, and the numeric and float fields get 9.
                    field.EditSize = type == BoFieldTypes.db_Alpha ? 50 : 9;
                    Assert.Equal(0, field.Add());
                }
            }
            // All rows are deleted before the insert, so rows from an earlier run cannot add to
            // the expected links.
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // 20 takes item C from 30 (both shown), 30 takes D from 99 (not shown), and 10>20
                // is stored too (already linked as 20's parent order).
                using (var fill = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OMAR"";
                    INSERT INTO ""@DORBEFEN_OMAR"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"",
                    ""U_ParentDocEntry"", ""U_ParentLineNum"", ""U_ChildDocEntry"", ""U_ChildLineNum"", ""U_ChildType"")
                    VALUES ('1', '1', 'C', 'R1', 4, 20, 3, 30, 0, 'IT'), ('2', '2', 'D', 'R1', 1, 30, 1, 99, 0, 'IT'),
                    ('3', '3', 'B', 'R1', 2, 10, 2, 20, 0, 'IT')", db))
                    fill.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheShownOrdersAreLinkedToTheirParentOrderAndByTheRelationsBetweenThemEachPairOnce()
        {
            var orders = new List<IManufacturingOrder>();
            // Order 20 is a suborder of 10, and 10 and 30 have no parent (0).
            foreach (var (docEntry, parent) in new[] { (10, 0), (20, 10), (30, 0) })
            {
                var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                order.DocEntry = docEntry;
                order.U_ParentMorDocEntry = parent;
                orders.Add(order);
            }
            Type handlerType = Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults.MORScheduleResultsEventHandler");
            // Passing true lets Activator use a non-public constructor.
            object handler = Activator.CreateInstance(handlerType, true);
            var relations = new List<IManufacturingRelations>();
            // The argument array is kept so that the list can be read back from arguments[1] after
            // the reflected call.
            var arguments = new object[] { orders, relations };
            handlerType.GetMethod("GetAllRelationsRecursive", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, arguments);

            // 10>20 comes from the parent link, with type HR and no item. 20>30 comes from
            // relation row 1, with item C. Row 30>99 is dropped because order 99 is not shown, and
            // row 3 (10>20) is not added a second time. The strings are sorted, so the order in
            // which the handler collects them does not matter.
            Assert.Equal(new[] { "10>20 HR ''", "20>30 IT 'C'" },
                ((List<IManufacturingRelations>)arguments[1]).Select(r => $"{r.U_ParentDocEntry}>{r.U_ChildDocEntry} {r.U_ChildType} '{r.U_ItemCode}'")
                    .OrderBy(s => s).ToArray());
        }
    }
}
