// The database install as the add-on starts it: the started exe, attached to the stand-in client,
// installs 001 into a new company database when the client's User-Defined Fields - Management
// screen is confirmed (its OK button), then quits.
using System;
using System.Diagnostics;
using System.IO;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// Runs the UI exe as a separate process and checks only the database it leaves behind.
    /// </summary>
    public class StartInstallTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        // Of its own per test run: other checkouts run the same test on the same server.
        private static readonly string DatabaseName = "sbo_test_start_install_" + Process.GetCurrentProcess().Id;

        [Fact]
        public void ConfirmingTheUserDefinedFieldsScreenInstallsTheDatabase()
        {
            // The database is recreated empty each run, so the install starts from a company
            // database holding none of 001's tables.
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                // WITH (FORCE) ends sessions a previous run left open, so the drop succeeds.
                using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)", connection))
                    drop.ExecuteNonQuery();
                using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, connection))
                    create.ExecuteNonQuery();
            }

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CylaLia.ProcessForce.UI.exe");
            // Started under mono with standard input and output redirected, so the test scripts
            // the client through stdin and drains what it prints.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // Only the child process gets the connection string; the test process's environment is
            // left unchanged.
            info.EnvironmentVariables["SBO_DI_CONNECTION"] = Server + ";Database=" + DatabaseName;
            using (Process process = Process.Start(info))
            {
                // Three commands: open the UDF management menu, the press the header describes as
                // its OK button, and quit; closing stdin then ends the script.
                process.StandardInput.Write("menu UDF_MANAGEMENT\npress 31 1\nquit\n");
                process.StandardInput.Close();
                // Reading stdout to its end before waiting keeps the child from blocking on a full
                // output pipe.
                process.StandardOutput.ReadToEnd();
                // Allows up to 300000 ms, five minutes, for the install; a timeout fails the test.
                Assert.True(process.WaitForExit(300000));
            }

            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                // A non-empty U_DbVer in the config row with Code 1 shows the install recorded a
                // database version.
                using (var version = new NpgsqlCommand("SELECT \"U_DbVer\" FROM \"@DORBEFEN_CONFIG\" WHERE \"Code\" = '1'", connection))
                    Assert.False(string.IsNullOrEmpty(Convert.ToString(version.ExecuteScalar())));
                // Exactly one row, neither none nor duplicates, for the DORBEFEN_ItemDetails UDO.
                using (var udo = new NpgsqlCommand("SELECT COUNT(*) FROM \"OUDO\" WHERE \"Code\" = 'DORBEFEN_ItemDetails'", connection))
                    Assert.Equal(1L, Convert.ToInt64(udo.ExecuteScalar()));
            }
            // Pooled connections keep sessions open on the test database; clearing the pools
            // releases them before the drop.
            NpgsqlConnection.ClearAllPools();
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                using (var drop = new NpgsqlCommand("DROP DATABASE " + DatabaseName + " WITH (FORCE)", connection))
                    drop.ExecuteNonQuery();
            }
        }
    }
}
