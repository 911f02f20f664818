// The inspection reading and maintenance order screens take their series from their objects' own
// (DORBEFEN_InspRead, DORBEFEN_MainOrd): each opens on its object's default series with its next number,
// and a reading added is numbered in its series.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class PlantMaintenanceDocumentSeriesTests
    {
        [Fact]
        public void ReadingsAndOrdersAreNumberedFromTheirSeries()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_doc_series", "PlantMaintenance", "CommonMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // SeriesOf reads the Series of the first NNM1 row for the given object code. It is
            // used for both screens and expects the object to have a row.
            string SeriesOf(string objectCode)
            {
                rs.DoQuery("SELECT \"Series\" FROM \"NNM1\" WHERE \"ObjectCode\" = '" + objectCode + "'");
                return rs.Fields.Item("Series").Value.ToString();
            }

            // The order form's series combo must hold the DORBEFEN_MainOrd series. DocNumTbx shows
            // "1" because no order exists yet in the new database.
            Gui.Form order = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            Assert.Equal(SeriesOf("DORBEFEN_MainOrd"), ((Gui.ComboBox)order.Items.Item("SeriesCmb").Specific).Value);
            Assert.Equal("1", ((Gui.EditText)order.Items.Item("DocNumTbx").Specific).Value);

            // The reading form is dispatched as DORBEFEN_InspectionRead, while its series is
            // looked up under the object code DORBEFEN_InspRead.
            Gui.Form reading = FormDispatcher.Dispatch("DORBEFEN_InspectionRead").LoadForm();
            // Menu 1282 runs on the reading form before ValueTbx is set to 5 and item 1 is
            // pressed. The row this writes to @DORBEFEN_OIRD is what the query below reads.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1282", reading.UniqueID } });
            run.Invoke(null, new object[] { application, "set", new List<string> { reading.UniqueID, "ValueTbx", "5" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { reading.UniqueID, "1" } });
            string series = SeriesOf("DORBEFEN_InspRead");
            // The two columns are joined with the SQL || operator. A series of 12 with the first
            // number gives "12 1", matching series + " 1".
            rs.DoQuery("SELECT \"Series\" || ' ' || \"DocNum\" AS \"S\" FROM \"@DORBEFEN_OIRD\"");
            Assert.Equal(series + " 1", rs.Fields.Item("S").Value.ToString());
        }
    }
}
