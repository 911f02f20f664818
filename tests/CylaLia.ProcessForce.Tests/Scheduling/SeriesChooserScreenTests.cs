using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The series chooser (DORBEFEN_MORSSCSC) of the manufacturing order selector selection criteria
    /// screen, opened behind the licence check from that screen's Series button: it lists the
    /// manufacturing orders' numbering series, and the ones ticked there go back to the criteria
    /// screen, which hands them on with the other criteria.
    /// </summary>
    public class SeriesChooserScreenTests
    {
        [Fact]
        public void TheTickedSeriesGoBackToTheCriteriaScreen()
        {
            FreshDatabase.Make("sbo_test_sched_series", "Resources");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sched_series"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"
                    INSERT INTO ""NNM1"" (""Series"", ""SeriesName"", ""ObjectCode"") VALUES (801, 'MO2026', 'DORBEFEN_ManufacOrd'), (802, 'MO2027', 'DORBEFEN_ManufacOrd')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.Items.Item("series").Click();
            Gui.Form chooser = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSSCSC");
            Gui.DataTable offered = ((Gui.Grid)chooser.Items.Item("dataView").Specific).DataTable;
            Assert.Equal(new[] { "1 N 801 MO2026", "2 N 802 MO2027" }, Enumerable.Range(0, offered.Rows.Count)
                .Select(i => $"{offered.GetValue("number", i)} {offered.GetValue("choose", i)} {offered.GetValue("code", i)} {offered.GetValue("series", i)}").ToArray());

            offered.SetValue("choose", 1, "Y");
            chooser.Items.Item("1").Click();

            Gui.DataTable chosen = criteria.DataSources.DataTables.Item("series");
            Assert.Equal(new[] { "802 MO2027" }, Enumerable.Range(0, chosen.Rows.Count)
                .Select(i => $"{chosen.GetValue("code", i)} {chosen.GetValue("series", i)}").ToArray());
        }
    }
}
