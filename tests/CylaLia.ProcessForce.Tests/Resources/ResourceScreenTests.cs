/*
 * Checks the resource screen against two databases. The first test creates its own PostgreSQL
 * database if pg_database lacks it, connects a DI company through the SBO_DI_CONNECTION variable,
 * runs the UDO Setup for the resource tables, and marks only dimensions 1 and 3 active in ODIM. It
 * then opens the screen to check which distribution rule boxes show and that a new resource starts
 * active. The second test builds its database with FreshDatabase.Make, switches on the SQL query
 * of one planning line, types four cells and reads the client's output to see which cells were
 * refused.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// The resource screen (menu DORBEFEN_12, form DORBEFEN_Resource), opened behind the licence
    /// check on a database of its own that holds 001's resource tables: it shows the distribution
    /// rule fields of the company's active dimensions only, and a new resource starts active.
    /// </summary>
    public class ResourceScreenTests
    {
        /// <summary>
        /// Host and user only. Each use adds the database: postgres for the existence check,
        /// DatabaseName for the DI and direct connections.
        /// </summary>
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_resources_rsc";

        [Fact]
        public void TheScreenShowsTheActiveDimensionsOnly()
        {
            // Works from the postgres database, since the target may not exist yet. CREATE
            // DATABASE runs only when pg_database has no row for the name, so a rerun reuses the
            // database it left.
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = '" + DatabaseName + "'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, admin))
                            create.ExecuteNonQuery();
            }
            // Set before the Company is created and connected. Nothing else in the test hands the
            // connection to the company.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            // Connect returns 0 on success. Any other value fails the test with the DI error text
            // as its message.
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            // Naming a type from CylaLia.ProcessForce.Database loads that assembly before Setup,
            // which is given the same dll name.
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            // The current number 0.0 is set below the required 1.0, and only the
            // CylaLia.ProcessForce.Database.Tables.Resources namespace is passed, with no progress
            // bar.
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll", "CylaLia.ProcessForce.Database.Tables.Resources")
            {
                GetCurrentDbNumber = () => 0.0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            }.Update();
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // Dimensions 1 and 3 get 'Y' and every other gets 'N'. For example DimCode 2 gets
                // 'N', so Dim2Tbx and Dim2Lbl are expected hidden while Dim1Tbx and Dim3Lnk show.
                using (var dims = new NpgsqlCommand(@"UPDATE ""ODIM"" SET ""DimActive"" = CASE WHEN ""DimCode"" IN (1, 3) THEN 'Y' ELSE 'N' END", db))
                    dims.ExecuteNonQuery();
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                Assert.True(form.Items.Item("Dim1Tbx").Visible);
                Assert.False(form.Items.Item("Dim2Tbx").Visible);
                Assert.False(form.Items.Item("Dim2Lbl").Visible);
                Assert.True(form.Items.Item("Dim3Lnk").Visible);
                Assert.True(((Gui.OptionBtn)form.Items.Item("ActivOpt").Specific).Selected);
                Assert.Equal("A", form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").GetValue("U_Activity", 0).Trim());
            }
            finally
            {
                form.Close();
            }
        }

        // Editing a planning information line whose SQL query is on locks its table and field and opens its query
        // (the handler's columns 3, 4 and 7, the row number column 0).
        [Fact]
        public void APlanningLineWithSqlQueryOnHasItsTableAndFieldLocked()
        {
            CylaLia.ProcessForce.Tests.API.FreshDatabase.Make("sbo_test_resources_rsc3", "Resources");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Looked up once and reused for each of the four cell commands below.
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                // @DORBEFEN_RSC3 names both the data source and the matrix. One line with
                // U_IsSqlQueryEnabled 'Y' is loaded into matrix row 1.
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC3");
                lines.Clear();
                lines.InsertRecord(0);
                lines.SetValue("U_IsSqlQueryEnabled", 0, "Y");
                ((Gui.Matrix)form.Items.Item("DORBEFEN_RSC3").Specific).LoadFromDataSource();
                // What the stand-in client refuses is read from its output.
                PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
                var log = new System.IO.StringWriter();
                // Out goes to a StringWriter only while the cells are typed, and back to
                // Console.Out right after, so the log holds the messages of these four commands
                // alone.
                output.SetValue(null, log);
                // Each pair is a column and its value for row 1. Only Table and Field are expected
                // to be refused, in that order, so PlanInfo and SqlQuery must stay editable.
                foreach (var (col, value) in new[] { ("PlanInfo", "Speed"), ("Table", "OMOR"), ("Field", "U_Color"), ("SqlQuery", "SELECT 1") })
                    run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DORBEFEN_RSC3", col, "1", value } });
                output.SetValue(null, Console.Out);
                // Output lines are trimmed and joined with '|', so the check covers both the exact
                // text and the order of the two refusals.
                Assert.Equal("ERROR: cell Table 1 is not editable|ERROR: cell Field 1 is not editable", log.ToString().Trim().Replace(Environment.NewLine, "|"));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
