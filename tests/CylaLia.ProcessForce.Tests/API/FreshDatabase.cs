using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.API
{
    /// <summary>
    /// A test's own company database, made anew (a copy of a template made once a run), connected through the DI stand-in and handed to the
    /// framework, with the tables and objects of the named 001 namespaces (and user fields) installed as the program's
    /// install makes them (no upgrade actions); a namespace named in full (CylaLia.GarveLio...) is taken as it is.
    /// </summary>
    internal static class FreshDatabase
    {
        public static Company Make(string database, params string[] tableNamespaces)
        {
            return MakeWithUserFields(database, new string[0], tableNamespaces);
        }

        /// <summary>The same with 001's user fields of the named client tables (OCRD, IGE1, ...).</summary>
        public static Company MakeWithUserFields(string database, string[] userFieldTables, params string[] tableNamespaces)
        {
            // Each set of tables is installed once a run, into a template copied from one with the stand-in's
            // schema; a test's database is a copy of its template (PostgreSQL copies a database in a moment).
            string key = string.Join(",", userFieldTables) + "|" + string.Join(",", tableNamespaces);
            if (!Templates.ContainsKey(key))
            {
                if (!Templates.ContainsKey(string.Empty))
                {
                    DropEndedRunsTemplates();
                    Templates[string.Empty] = MakeTemplate(null, () => { });
                }
                Templates[key] = MakeTemplate(Templates[string.Empty], () => Install(userFieldTables, tableNamespaces));
            }
            // Tests run one at a time: the earlier tests' databases are done with, once nothing holds them
            // (the client stand-in keeps a connection to the database it last read until it reads another).
            NpgsqlConnection.ClearAllPools();
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                var free = new List<string>();
                using (var command = new NpgsqlCommand("SELECT datname FROM pg_database d WHERE datname = ANY(@p0) " +
                    "AND NOT EXISTS (SELECT 1 FROM pg_stat_activity a WHERE a.datname = d.datname)", admin))
                {
                    command.Parameters.AddWithValue("p0", EarlierTestDatabases.ToArray());
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            free.Add(reader.GetString(0));
                }
                foreach (string done in free)
                    try
                    {
                        using (var drop = new NpgsqlCommand("DROP DATABASE " + done, admin) { CommandTimeout = 0 })
                            drop.ExecuteNonQuery();
                        EarlierTestDatabases.Remove(done);
                    }
                    catch (PostgresException)
                    {
                    }
            }
            EarlierTestDatabases.Add(database);
            return Connect(database, Templates[key]);
        }

        private static readonly Dictionary<string, string> Templates = new Dictionary<string, string>();

        // What runs leave fills the disk over some hundred runs, and PostgreSQL's start after a crash, which syncs
        // every database's files, then outlasts pg_ctl's wait: a test's database goes when a later test makes its
        // own, and a run's templates when a later run starts.
        private static readonly HashSet<string> EarlierTestDatabases = new HashSet<string>();

        private static void DropEndedRunsTemplates()
        {
            var running = new HashSet<string>(Process.GetProcesses().Select(p => p.Id.ToString()));
            var ended = new List<string>();
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var command = new NpgsqlCommand("SELECT datname FROM pg_database WHERE datname LIKE 'sbo\\_tpl\\_%'", admin))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        if (!running.Contains(reader.GetString(0).Split('_')[2]))
                            ended.Add(reader.GetString(0));
            }
            Admin(ended.Select(name => "DROP DATABASE IF EXISTS " + name + " WITH (FORCE)").ToArray());
        }

        private static string MakeTemplate(string from, Action install)
        {
            string name = "sbo_tpl_" + Process.GetCurrentProcess().Id + "_" + Templates.Count;
            Company company = Connect(name, from);
            install();
            company.Disconnect();
            NpgsqlConnection.ClearAllPools();
            return name;
        }

        private static void Admin(params string[] sqls)
        {
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                foreach (string sql in sqls)
                    using (var command = new NpgsqlCommand(sql, admin) { CommandTimeout = 0 })
                        command.ExecuteNonQuery();
            }
        }

        private static Company Connect(string database, string template)
        {
            Admin("DROP DATABASE IF EXISTS " + database + " WITH (FORCE)", "CREATE DATABASE " + database + (template == null ? string.Empty : " TEMPLATE " + template));
            // Pooled connections to a database of the same name made before are gone with it.
            NpgsqlConnection.ClearAllPools();
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", "Host=127.0.0.1;Username=postgres;Database=" + database);
            var company = new Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            return company;
        }

        private static void Install(string[] userFieldTables, string[] tableNamespaces)
        {
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            new Setup(string.Empty, CylaLia.ProcessForce.Database.Tools.UDFInitializer.GetUDFs().Where(f => userFieldTables.Contains(f.TableName)).ToList(), true, "CylaLia.ProcessForce.Database.dll",
                tableNamespaces.Select(n => n.StartsWith("CylaLia.") ? n : "CylaLia.ProcessForce.Database.Tables." + n).ToArray())
            {
                GetCurrentDbNumber = () => 0.0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
                OmmitActions = true,
            }.Update();
        }
    }
}
