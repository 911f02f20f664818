// The meter reading screen: a reading typed for a maintainable item's meter is calculated from the
// meter's previous reading, and Calculate lists the items below it that inherit the meter.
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
    public class MeterReadingCalculationTests
    {
        [Fact]
        public void AReadingTakesItsUsageFromThePreviousOne()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mrcalc", "PlantMaintenance", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // The previous reading: document 1 for TRUCK on meter KM, reading 1000, total usage
            // 5000, status PR.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MeterType\", \"U_EntryType\", \"U_Reading\", \"U_CalculatedCurrentReading\", " +
                "\"U_DerivedReading\", \"U_TotalUsage\", \"U_UsageSinceInstall\", \"U_Status\") VALUES (1, 1, 'TRUCK', 'KM', 'R', 1000, 1000, 1000, 5000, 900, 'PR')");
            // ENGINE has TRUCK as its parent and a KM meter line marked inherited with total usage
            // 300, so Calculate finds it below TRUCK.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_ParentMICode\") VALUES ('TRUCK', 'TRUCK', NULL), ('ENGINE', 'ENGINE', 'TRUCK')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\", \"U_Inherited\", \"U_TotalUsage\") VALUES ('ENGINE', 1, 'KM', 'Y', 300)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MeterRead").LoadForm();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Each value goes through the screen's events, so the handlers fill the header as it
            // arrives; the reading 1250 is set last, once item, meter type and entry type are
            // known.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MiCodeTbx", "TRUCK" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MetTypeTbx", "KM" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "EntTypeCmb", "R" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ValueTbx", "1250" } });

            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMRD");
            // Worked: reading 1250 less the last reading 1000 is 250, added to the previous total
            // 5000 gives 5250.
            Assert.Equal("1", header.GetValue("U_LastReadingDocument", 0).Trim());
            Assert.Equal(1000, double.Parse(header.GetValue("U_LastReading", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(5250, double.Parse(header.GetValue("U_TotalUsage", 0), System.Globalization.CultureInfo.InvariantCulture));

            // Calculate lists ENGINE: its own total 300 plus this reading's 250 gives 550, and the
            // header status becomes CA.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "CalcBtn" } });
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_MRD1");
            Assert.Equal("ENGINE", lines.GetValue("U_MICode", 0).Trim());
            Assert.Equal(550, double.Parse(lines.GetValue("U_TotalUsage", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("CA", header.GetValue("U_Status", 0).Trim());
        }
    }
}
