// The aspect screen (menu DORBEFEN_InsAspect): two aspects typed into its rows are stored with their time
// dependencies as the table's codes (LI, LD).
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
    /// <summary>
    /// Makes its own database through FreshDatabase, drives the aspect screen through the UI API's
    /// non-public command runner, and reads the stored rows back through the DI API.
    /// </summary>
    public class AspectScreenTests
    {
        [Fact]
        public void TwoAspectsAreStoredWithTheirTimeDependencyCodes()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_aspect_add", "PlantMaintenance.Inspection.Aspects");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is static and non-public on SAPbouiCOM.Commands, which is taken from the UI
            // API's own assembly.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The first string is the command and the rest are its arguments. Do("press", uid,
            // "1") calls Run with "press" and the list [uid, "1"].
            void Do(params string[] line) => run.Invoke(null, new object[] { application, line[0], new List<string>(line).GetRange(1, line.Length - 1) });

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
            // Row 1 is given no time dependency and is stored as LI, while row 2 is given LD. Each
            // row is confirmed with button 1 before the next one is typed.
            Do("cell", form.UniqueID, "DataMtx", "Code", "1", "WEAR");
            Do("press", form.UniqueID, "1");
            Do("cell", form.UniqueID, "DataMtx", "Code", "2", "OIL");
            Do("cell", form.UniqueID, "DataMtx", "TimeDep", "2", "LD");
            Do("press", form.UniqueID, "1");

            var stored = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // STRING_AGG orders by Code, so OIL comes before WEAR whatever order they were typed
            // in.
            stored.DoQuery("SELECT STRING_AGG(\"Code\" || ' ' || \"U_TimeDependency\", ', ' ORDER BY \"Code\") AS \"A\" FROM \"@DORBEFEN_OIAS\"");
            Assert.Equal("OIL LD, WEAR LI", stored.Fields.Item("A").Value);
        }
    }
}
