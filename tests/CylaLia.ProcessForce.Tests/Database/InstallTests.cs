using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The database install as 001's own update action calls it (the tables of the Database
    /// assembly), on a new database of its own, then a second time.
    /// </summary>
    public class InstallTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        private const string DatabaseName = "sbo_test_install";

        private static void NewDatabase()
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)", connection))
                    drop.ExecuteNonQuery();
                using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, connection))
                    create.ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
        }

        private static object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        private static Setup Setup()
        {
            // As ChangeRemarksFieldsIntoMemo builds it, less the actions.
            return new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll",
                "CylaLia.ProcessForce.Database.Tables") { OmmitActions = true, CreateProgressBar = false };
        }

        [Fact]
        public void InstallCreatesTheTablesAndASecondRunChangesNothing()
        {
            NewDatabase();
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting.CostingDetailsTable));

            Setup first = Setup();
            first.Update();

            Assert.True(first.Log.Added.Contains("table DORBEFEN_ITC1"), string.Join("\n", first.Log.Errors));
            Assert.NotNull(Scalar("SELECT 1 FROM information_schema.columns WHERE table_name = '@DORBEFEN_ITC1' AND column_name = 'U_Use'"));
            Assert.NotNull(Scalar("SELECT 1 FROM information_schema.tables WHERE table_name = '@DORBEFEN_IPR2'"));

            Setup second = Setup();
            second.Update();
            Assert.Empty(second.Log.Added);
        }
    }
}
