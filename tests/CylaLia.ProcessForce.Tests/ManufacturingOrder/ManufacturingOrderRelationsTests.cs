/*
 * Tests the handler's recursive gathering of relations by calling its non-public
 * GetAllRelationsRecursive through reflection. The constructor runs before each test: it points
 * the DI connection at sbo_test_mo, creates that database if pg_database has no row for it, and
 * connects. It then creates the relations table and fields when they are missing and replaces all
 * relation rows with a two-link chain. Dispose disconnects the company after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order relations screen's handler (form DORBEFEN_MORRel) gathering the
    /// relations of an order from the relations table (@DORBEFEN_OMAR), on a database of its own.
    /// </summary>
    public class ManufacturingOrderRelationsTests : IDisposable
    {
        /// <summary>
        /// Database name used in the connection string, the existence check and the CREATE DATABASE
        /// below.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_mo";
        readonly Company company;

        public ManufacturingOrderRelationsTests()
        {
            // Set before the Company is created and connected; Connect is given no server or
            // database settings of its own.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // The existence check and CREATE DATABASE run against the postgres database, since the
            // target may not exist yet.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_mo'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_mo", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            // ConnectionHolder gets the connected company, with null as its first argument, before
            // any relation is read.
            ConnectionHolder.Initialize(null, company);

            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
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
                    field.EditSize = type == BoFieldTypes.db_Alpha ? 50 : 9;
                    Assert.Equal(0, field.Add());
                }
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // All relation rows are removed first, so only the two rows below exist when the
                // handler searches.
                using (var clear = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OMAR""", db))
                    clear.ExecuteNonQuery();
                // Order 10 takes item B from order 20; order 20 takes item C from order 30.
                using (var add = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OMAR"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"",
                    ""U_ParentDocEntry"", ""U_ParentLineNum"", ""U_ChildDocEntry"", ""U_ChildLineNum"", ""U_ChildType"")
                    VALUES ('1', '1', 'B', 'R1', 2.5, 10, 1, 20, 0, 'IT'), ('2', '2', 'C', 'R1', 4, 20, 3, 30, 0, 'IT')", db))
                    add.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        /// <summary>
        /// From order 20, one relation lies above it (10&gt;20) and one below it (20&gt;30). Both
        /// must be found, and each exactly once.
        /// </summary>
        [Fact]
        public void TheRelationsOfAnOrderAreGatheredUpAndDownTheChainEachOnce()
        {
            Type handlerType = Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationsEventHandler");
            // Passing true allows a non-public constructor to be used.
            object handler = Activator.CreateInstance(handlerType, true);
            var relations = new List<IManufacturingRelations>();
            // Non-public instance method; its results are read from the list passed in.
            handlerType.GetMethod("GetAllRelationsRecursive", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(handler, new object[] { 20, relations });

            // Sorted before comparing, so the order in which the recursion adds the relations does
            // not matter. An extra copy of either relation would give three entries and fail.
            Assert.Equal(new[] { "10>20 B 2.5 line 1", "20>30 C 4 line 3" },
                relations.Select(r => $"{r.U_ParentDocEntry}>{r.U_ChildDocEntry} {r.U_ItemCode} {r.U_Quantity} line {r.U_ParentLineNum}")
                    .OrderBy(s => s).ToArray());
        }
    }
}
