// The series configuration screen (form DORBEFEN_SrsConf, which the client's general settings open): it lists the
// manufacturing order's numbering series, a production order series picked for one and OK saves the pair into 001's
// series configuration table, and the screen opened again shows it.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class SeriesConfigurationScreenTests
    {
        [Fact]
        public void APickedProductionOrderSeriesIsSavedForTheOrdersSeries()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_srs", "ManufacturingOrder", "ManufacturingOrderSeriesConfiguration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Row 0 of the screen's Series table must show exactly this series, because the
                // fresh database has only the manufacturing order's own series.
                rs.DoQuery("SELECT \"Series\" FROM \"NNM1\" WHERE \"ObjectCode\" = 'DORBEFEN_ManufacOrd'");
                string orderSeries = System.Convert.ToString(rs.Fields.Item(0).Value);
                // A production order series (the stand-in's new company has none of that client object).
                rs.DoQuery("INSERT INTO \"NNM1\" (\"Series\", \"SeriesName\", \"ObjectCode\") VALUES (901, 'PRD', '202')");
                string productionSeries = "901";
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                // The UI assembly is loaded before both registration calls run.
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Commands.Run is a non-public static method reached through reflection. It takes
                // the application, a verb and the verb's string arguments.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_SrsConf").LoadForm();
                Gui.DataTable series = form.DataSources.DataTables.Item("Series");
                Assert.Equal(1, series.Rows.Count);
                Assert.Equal(orderSeries, System.Convert.ToString(series.GetValue("ManOrderSeriesId", 0)));
                // The cell action writes 901 into ProdOrderSeriesId on row "0" of the Series data
                // table. Item "1" is then pressed to save.
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "Series", "ProdOrderSeriesId", "0", productionSeries } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                rs.DoQuery("SELECT \"U_ManOrderSeriesId\", \"U_ProdOrderSeriesId\" FROM \"@DORBEFEN_OMSC\"");
                // Exactly one configuration row is expected, pairing the order series with 901.
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal(orderSeries, rs.Fields.Item(0).Value);
                Assert.Equal(productionSeries, rs.Fields.Item(1).Value);
                Gui.Form again = FormDispatcher.Dispatch("DORBEFEN_SrsConf").LoadForm();
                // A second load of the screen must read the saved pair back from the table, not
                // keep it from the first form.
                Assert.Equal(productionSeries, again.DataSources.DataTables.Item("Series").GetValue("ProdOrderSeriesId", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
