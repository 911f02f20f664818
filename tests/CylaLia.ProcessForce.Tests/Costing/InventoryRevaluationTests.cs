/*
 * Checks that saving an inventory revaluation with RevalType P for a standard-valued item rewrites
 * only the item costing line of cost category 000 in the revalued warehouse. The test drops and
 * recreates a database named after the process id and points the DI connection at it through
 * SBO_DI_CONNECTION. It then runs the add-on's table setup without a progress bar. Next it seeds
 * the item, its default revision R1 and two costings, drives the client screen through ClientUser
 * commands, and compares the costing lines that Lines reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The inventory revaluation handler (form type 70001, the client's screen opened from its menu) on a database of
    /// its own with the add-on installed: saving a revaluation of production order type gives the new price of a standard-valued
    /// item to its costing of the company's cost category ("000"), in the revalued warehouse's line.
    /// </summary>
    public class InventoryRevaluationTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        /// <summary>
        /// The process id in the name keeps separate test processes from sharing, or dropping, each
        /// other's database.
        /// </summary>
        private static readonly string DatabaseName = "sbo_test_cost_reval_" + System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// Opens a new connection for a single statement. DROP and CREATE are sent to the postgres
        /// database because a database can't be dropped while it is connected to.
        /// </summary>
        private static void Execute(string database, string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        private static string Lines()
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(@"SELECT string_agg(concat_ws(' ', ""U_WhsCode"", ""U_ItemCost""::numeric(10,2), ""U_Total""::numeric(10,2)), ', ' ORDER BY ""Code"", ""LineId"") FROM ""@DORBEFEN_ITC1""", connection))
                    return Convert.ToString(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        [Fact]
        public void TheNewPriceOfAStandardItemGoesToItsCompanyCostingInTheRevaluedWarehouse()
        {
            // WITH (FORCE) ends any sessions still open on a database left by an earlier run, so
            // the drop can go through.
            Execute("postgres", "DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)");
            Execute("postgres", "CREATE DATABASE " + DatabaseName);
            // Set before Connect, which this test calls with no connection arguments.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            // Referencing ShiftTable's type loads the database assembly into the process before
            // Setup is given its file name and namespaces.
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll",
                "CylaLia.ProcessForce.Database.Tables", "CylaLia.ProcessForce.Database.Reports", "CylaLia.ProcessForce.Database.Authorizations",
                "CylaLia.ProcessForce.Database.Actions", "CylaLia.ProcessForce.Database.Alerts")
            {
                // The database number callbacks report 0 against a required 1.0. The progress bar
                // is turned off.
                GetCurrentDbNumber = () => 0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            }.Update();

            // Two costings of STD1 R1 are seeded. C1 in 000 has lines for 01 and 02 (cost 10,
            // total 15), and C2 in MAT has one line for 01 (20). Only C1's 01 line should change.
            Execute(DatabaseName, @"UPDATE ""OADM"" SET ""PriceSys"" = 'Y';
                INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""EvalSystem"") VALUES ('STD1', 'Standard item', 'S');
                INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('STD1', 'STD1', 'STD1');
                INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"") VALUES ('STD1', 1, 'R1', 'Y');
                INSERT INTO ""@DORBEFEN_OITC"" (""Code"", ""Name"", ""U_ItemCode"", ""U_RevCode"", ""U_CostCategoryCode"") VALUES ('C1', 'C1', 'STD1', 'R1', '000'), ('C2', 'C2', 'STD1', 'R1', 'MAT');
                INSERT INTO ""@DORBEFEN_ITC1"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_ItemCost"", ""U_Total"") VALUES
                    ('C1', 1, 'Y', '01', 10, 15), ('C1', 2, 'Y', '02', 10, 15), ('C2', 1, 'Y', '01', 20, 20);");

            // The user adds a price change of STD1 in warehouse 01 to 12.50 on the client's screen.
            var user = new ClientUser();
            user.Do("menu", "INVENTORY_REVALUATION");
            string uid = user.Form("70001").UniqueID;
            user.Do("set", uid, "RevalType", "P");
            // A right click on matrix 41 followed by menu 1292 adds a row. Row 1's cells are then
            // filled: column 6 with the item, 4 with the warehouse and 2 with the new price.
            user.Do("rclick", uid, "41");
            user.Do("menu", "1292");
            user.Do("cell", uid, "41", "6", "1", "STD1");
            user.Do("cell", uid, "41", "4", "1", "01");
            user.Do("cell", uid, "41", "2", "1", "12.5");
            user.Do("press", uid, "1");

            // C1's 01 line goes from 10 to 12.50 and its total from 15 to 17.50, up by the same
            // 2.50. The 02 line and the MAT costing stay as seeded.
            Assert.Equal("01 12.50 17.50, 02 10.00 15.00, 01 20.00 20.00", Lines());
            company.Disconnect();
        }
    }
}
