/*
 * Builds a PostgreSQL database from scratch and points the DI Company at it. It then seeds one
 * item that runs short and one that stays covered, with open sales and purchase order lines.
 * Finally it loads the shortage manager and checks the single listed line and its balance after
 * each document. The SQL helper opens its own connection for each statement, so every seed
 * statement stands on its own before the manager reads.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// The board's shortage view: after signing in, an item whose open sales orders take its stock
    /// below zero is listed, and its documents (ShortageDetailLine.BuildDetailsLists) show the
    /// opening balance and the stock left after each document.
    /// </summary>
    public class ShortageViewTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        private const string DatabaseName = "sbo_test_gantt_shortage";

        private static void Execute(string database, string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("p" + i, values[i]);
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void ItemShortBySalesOrderIsListedWithItsBalances()
        {
            // Runs against the postgres database because PostgreSQL cannot drop the database a
            // session is connected to; FORCE ends any other sessions still open on it from an
            // earlier run.
            Execute("postgres", "DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)");
            Execute("postgres", "CREATE DATABASE " + DatabaseName);
            // Set before the Company is created and connected, so the connection targets the new
            // database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);

            // Dates hang off today, so the order lines always lie ahead of the run date whenever
            // the test runs.
            var today = DateTime.Today;
            string db = DatabaseName;
            Execute(db, "INSERT INTO \"OITM\" (\"ItemCode\", \"OnHand\") VALUES ('SH1', 5), ('OK1', 50)");
            Execute(db, "INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"DocStatus\", \"DocDueDate\") VALUES (1, 101, 'O', @p0)", today.AddDays(2));
            Execute(db, "INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"OpenQty\", \"ShipDate\", \"LineStatus\", \"WhsCode\") VALUES (1, 0, 'SH1', 8, @p0, 'O', '01'), (1, 1, 'OK1', 8, @p0, 'O', '01')", today.AddDays(2));
            Execute(db, "INSERT INTO \"OPOR\" (\"DocEntry\", \"DocNum\", \"DocStatus\", \"DocDueDate\") VALUES (1, 201, 'O', @p0)", today.AddDays(5));
            Execute(db, "INSERT INTO \"POR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"OpenQty\", \"ShipDate\", \"LineStatus\", \"WhsCode\") VALUES (1, 0, 'SH1', 4, @p0, 'O', '01')", today.AddDays(5));

            var manager = new ShortageManager();
            manager.Credentials.UserName = "manager";
            Assert.True(manager.Connect());
            manager.LoadData(true);

            var line = Assert.Single(manager.Shortages);
            Assert.Equal("SH1", line.ItemCode);
            // SH1 has 5 on hand against 8 on the sales order: 5 - 8 = -3, a shortage of 3 on the
            // order's due date. OK1 keeps 50 - 8 = 42 and is not listed.
            Assert.Equal(3m, line.ShortageQty);
            Assert.Equal(today.AddDays(2), line.DemandDate);
            Assert.Equal(5m, line.OpeningBalanceQty);
            Assert.Equal(new[] { 8m, 0m }, line.ActualDocs.Select(d => d.DemandQuantity));
            // Running balance per document: 5 - 8 = -3 after the sales order, then -3 + 4 = 1
            // after the purchase order, which adds supply and so shows no demand.
            Assert.Equal(new[] { -3m, 1m }, line.ActualDocs.Select(d => d.OnHandAvailableQty));
            Assert.Equal(new[] { "101", "201" }, line.ActualDocs.Select(d => d.DocKey));
        }
    }
}
