using System;
using System.Collections.Generic;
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

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81) behind the licence check: a routing chosen on a
    /// line of the routings matrix (choose-from-list RtgCflC; the screen's choose-from-list handler writes the
    /// routing into the bill) becomes the bill's routing and is saved with it.
    /// </summary>
    public class BillOfMaterialsTechnologyRoutingChoiceTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_bomt_rtgcfl";
        readonly Company company;

        public BillOfMaterialsTechnologyRoutingChoiceTests()
        {
            company = FreshDatabase.Make("sbo_test_bomt_rtgcfl", "BillOfMaterials", "Routings");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ARoutingChosenFromTheRoutingsListIsSavedWithTheBill()
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var add = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_ORTG"" (""Code"", ""Name"", ""U_RtgCode"", ""U_RtgName"") VALUES ('1', '1', 'RTG-CUT', 'Cutting')", db))
                    add.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
            application.ActivateMenuItem("1282");
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-RTG" } });
            var routings = (Gui.Matrix)form.Items.Item("Routings").Specific;
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
            lines.InsertRecord(lines.Size);
            routings.LoadFromDataSource();
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Routings", "U_RtgCode", "1", "1" } });
            Assert.Equal("RTG-CUT", lines.GetValue("U_RtgCode", 0).Trim());
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var saved = new NpgsqlCommand(@"SELECT string_agg(""U_RtgCode"", ',') FROM ""@DORBEFEN_BOM11""", db))
                    Assert.Equal("RTG-CUT", Convert.ToString(saved.ExecuteScalar()));
            }
        }
    }
}
