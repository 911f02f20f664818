/*
 * Runs the issue type upgrade action against hand-made tables and checks the result of each case.
 * The test rebuilds a database of its own, points SBO_DI_CONNECTION at it, connects a DI Company
 * and registers it with ConnectionHolder. It then creates the two tables and their rows in plain
 * SQL rather than through DI. The action is loaded by name from the Database assembly and run with
 * a null argument. IssueTypes then reads each line's issue type back, keyed by resource code.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.DI
{
    /// <summary>
    /// An upgrade action of 001 whose HANA SQL updates an alias that its FROM clause joins
    /// (UPDATE t1 SET t1."U_IssueType" = .. FROM "@DORBEFEN_OPR2" t1 LEFT JOIN "@DORBEFEN_ORSC" t2 ..),
    /// run as the setup framework runs it, on a database of its own holding the action's two tables: a line with
    /// no issue type takes its resource's issue method (else M), one already chosen keeps it.
    /// </summary>
    public class UpgradeActionTests
    {
        /// <summary>
        /// Holds no database name: Sql appends one, so the same helper reaches "postgres" for drop
        /// and create, and the test database for setup.
        /// </summary>
        private const string Server = "Host=127.0.0.1;Username=postgres";
        private const string DatabaseName = "sbo_test_di_actions";

        private static void Sql(string database, string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Maps U_RscCode to U_IssueType; a repeated resource code would keep its last row. A line
        /// still NULL would make GetString throw, so any line the action left empty fails the test.
        /// </summary>
        private static Dictionary<string, string> IssueTypes()
        {
            var result = new Dictionary<string, string>();
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(@"SELECT ""U_RscCode"", ""U_IssueType"" FROM ""@DORBEFEN_OPR2""", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        result[reader.GetString(0)] = reader.GetString(1);
            }
            return result;
        }

        [Fact]
        public void OperationResourcesTakeTheIssueMethodOfTheirResourceOrManual()
        {
            Sql("postgres", "DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)");
            Sql("postgres", "CREATE DATABASE " + DatabaseName);
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            // Four cases, one per resource code. BACKFLUSH has a resource with method B.
            // NOMETHOD's resource has no method. UNKNOWN has no matching resource, which only a
            // left join keeps. CHOSEN already holds M while its resource says B.
            Sql(DatabaseName, @"CREATE TABLE ""@DORBEFEN_ORSC"" (""Code"" varchar(50) PRIMARY KEY, ""U_RscCode"" varchar(50), ""U_IssueMthd"" varchar(1));
                CREATE TABLE ""@DORBEFEN_OPR2"" (""Code"" varchar(50), ""LineId"" integer, ""U_RscCode"" varchar(50), ""U_IssueType"" varchar(1));
                INSERT INTO ""@DORBEFEN_ORSC"" VALUES ('1', 'BACKFLUSH', 'B'), ('2', 'NOMETHOD', NULL), ('3', 'CHOSEN', 'B');
                INSERT INTO ""@DORBEFEN_OPR2"" VALUES ('OP', 1, 'BACKFLUSH', NULL), ('OP', 2, 'NOMETHOD', NULL), ('OP', 3, 'UNKNOWN', NULL), ('OP', 4, 'CHOSEN', 'M');");

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.UpdateIssueTypeOnOperationResourcesTable", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            action.Run(null);

            var issueTypes = IssueTypes();
            Assert.Equal("B", issueTypes["BACKFLUSH"]);
            Assert.Equal("M", issueTypes["NOMETHOD"]);
            Assert.Equal("M", issueTypes["UNKNOWN"]);
            // CHOSEN keeps M even though its resource's method is B, so only lines without an
            // issue type are changed.
            Assert.Equal("M", issueTypes["CHOSEN"]);
        }
    }
}
