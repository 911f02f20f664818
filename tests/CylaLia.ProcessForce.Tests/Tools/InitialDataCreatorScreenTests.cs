/*
 * Drives the initial data creator form through its edit boxes and add button, then checks the
 * written items with direct SQL. It uses the same sbo_test_tools database as the series
 * synchronization tests, creating it if missing. A DI Company is connected through
 * SBO_DI_CONNECTION before the UI starts. The constructor deletes earlier IDCT items, and Dispose
 * disconnects the company.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// The initial data creator screen (menu DORBEFEN_15, form DORBEFEN_IDCF), opened behind the
    /// licence check as its menu entry would open it once the licence is granted: a prefix and a
    /// number range create that many items, padded to the width of the last number, odd numbers
    /// backflushed and even ones issued manually.
    /// </summary>
    public class InitialDataCreatorScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_tools";
        readonly Company company;

        public InitialDataCreatorScreenTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_tools'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_tools", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Rows with IDCT codes are deleted from OITW first, then from OITM, in one
                // command.
                using (var clear = new NpgsqlCommand(@"DELETE FROM ""OITW"" WHERE ""ItemCode"" LIKE 'IDCT%'; DELETE FROM ""OITM"" WHERE ""ItemCode"" LIKE 'IDCT%'", db))
                    clear.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ARangeOfNumbersCreatesOneItemEach()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Prefix IDCT with range 9 to 10 gives two items. The codes are padded to the width of
            // 10, so 9 becomes 09.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_15").LoadForm();
            ((Gui.EditText)form.Items.Item("imdPfxBox").Specific).Value = "IDCT";
            ((Gui.EditText)form.Items.Item("imdFrmBox").Specific).Value = "9";
            ((Gui.EditText)form.Items.Item("imdToBox").Specific).Value = "10";
            ((Gui.EditText)form.Items.Item("imdUomBox").Specific).Value = "pcs";
            form.Items.Item("imdAddBtn").Click();

            // The label must read OK! after the add button has run.
            Assert.Equal("OK!", ((Gui.StaticText)form.Items.Item("imdCrtLbl").Specific).Caption);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // string_agg joins code, unit and issue method per item, ordered by code. IDCT09
                // is odd and so B, backflushed; IDCT10 is even and so M, manual.
                using (var read = new NpgsqlCommand(@"SELECT string_agg(concat_ws(' ', ""ItemCode"", ""InvntryUom"", ""IssueMthd""), ', ' ORDER BY ""ItemCode"") FROM ""OITM"" WHERE ""ItemCode"" LIKE 'IDCT%'", db))
                    Assert.Equal("IDCT09 pcs B, IDCT10 pcs M", read.ExecuteScalar());
            }
        }
    }
}
