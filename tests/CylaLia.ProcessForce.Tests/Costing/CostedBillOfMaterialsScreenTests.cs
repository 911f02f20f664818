using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The costed bill of materials screen (menu CostedBom, form DORBEFEN_CstdBlMts) on a database of
    /// its own, opened behind the licence check: its roll-up options are offered only when the new
    /// costing engine is enabled in the general settings (U_EnableNewCosting of @DORBEFEN_CONFIG).
    /// </summary>
    public class CostedBillOfMaterialsScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_costing";
        readonly Company company;

        public CostedBillOfMaterialsScreenTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_costing'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_costing", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            Sql(@"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_CONFIG"" (""Code"" varchar(50) PRIMARY KEY)",
                @"ALTER TABLE ""@DORBEFEN_CONFIG"" ADD COLUMN IF NOT EXISTS ""U_EnableNewCosting"" varchar(1)",
                @"INSERT INTO ""@DORBEFEN_CONFIG"" (""Code"") SELECT '1' WHERE NOT EXISTS (SELECT 1 FROM ""@DORBEFEN_CONFIG"")");
        }

        static void Sql(params string[] statements)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                foreach (var sql in statements)
                    using (var command = new NpgsqlCommand(sql, db))
                        command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void RollUpOptionsAreOfferedOnlyWhenTheNewCostingEngineIsEnabled()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableNewCosting"" = 'N' WHERE ""Code"" = '1'");
            Gui.Form form = FormDispatcher.Dispatch("CostedBom").LoadForm();
            Assert.Equal("DORBEFEN_CstdBlMts", form.TypeEx);
            Assert.Equal("D", form.DataSources.UserDataSources.Item("CalcType").ValueEx);
            Assert.False(form.Items.Item("UseRealCbx").Visible);
            Assert.False(form.Items.Item("ClcTypeCmb").Visible);
            Assert.False(form.Items.Item("BatSizeTbx").Enabled);

            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableNewCosting"" = 'Y' WHERE ""Code"" = '1'");
            form = FormDispatcher.Dispatch("CostedBom").LoadForm();
            Assert.True(form.Items.Item("UseRealCbx").Visible);
            Assert.True(form.Items.Item("ClcTypeCmb").Visible);
            Assert.True(form.Items.Item("BatSizeTbx").Enabled);
        }
    }
}
