using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The effective meter readings history (form DORBEFEN_EfMetReads) and its item handler: the
    /// link arrow of its maintainable item field opens the maintainable item screen on that item,
    /// and opens nothing while the field is empty.
    /// </summary>
    public class EffectiveMeterReadingsLinkTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_efmlnk";
        readonly Company company;

        public EffectiveMeterReadingsLinkTests()
        {
            company = FreshDatabase.Make("sbo_test_pm_efmlnk", "PlantMaintenance.MaintainableItem");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OMIT"" (""Code"", ""Name"", ""U_Description"") VALUES ('PUMP', 'PUMP', 'Feed pump');", db))
                    fill.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheItemLinkOpensTheMaintainableItemScreenOnTheItemShown()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form report = FormDispatcher.Dispatch("DORBEFEN_EfMetReads").LoadForm();
            int before = CountOpen(application, "DORBEFEN_MainItem");
            report.Items.Item("MiCodeLnk").Click();
            Assert.Equal(before, CountOpen(application, "DORBEFEN_MainItem"));

            report.DataSources.UserDataSources.Item("MiCode").ValueEx = "PUMP";
            report.Items.Item("MiCodeLnk").Click();
            Assert.Equal(before + 1, CountOpen(application, "DORBEFEN_MainItem"));
            Gui.Form item = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_MainItem", item.TypeEx);
            Assert.Equal("PUMP", item.DataSources.DBDataSources.Item("@DORBEFEN_OMIT").GetValue("Code", 0).Trim());
        }

        private static int CountOpen(Gui.Application application, string formType)
        {
            int count = 0;
            for (int i = 0; i < application.Forms.Count; i++)
                if (application.Forms.Item(i).TypeEx == formType)
                    count++;
            return count;
        }
    }
}
