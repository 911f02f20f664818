// The PM schedule screen: the serviced item line's order template list (CFL_MIsTemplate on the line's TempMO
// column) offers only the templates of the line's order class, taken from the header while the line has none,
// and a template picked fills the line's template, order class and category, type, priority, hours per day
// and duration.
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
    public class PMScheduleLineTemplatePickTests
    {
        [Fact]
        public void TheTemplatePickedOnAServicedLineFillsTheLineAndOtherClassesAreNotOffered()
        {
            // Seeds two order templates. TMECH is of class MECH, with hours per day 36000 and
            // duration 7200. TELEC is of class ELEC, with zeros. A wrong-class pick is therefore
            // told apart from a right-class one.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmstmpl", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOT\" (\"Code\", \"Name\", \"U_MOClassCode\", \"U_MOCategoryCode\", \"U_MOType\", \"U_MOPriority\", \"U_HoursPerDay\", \"U_Duration\") " +
                "VALUES ('TMECH', 'TMECH', 'MECH', 'PREV', 'PR', 'HIGH', 36000, 7200), ('TELEC', 'TELEC', 'ELEC', 'PREV', 'MR', 'LOW', 0, 0)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            // Only the header gets the class MECH; the line is left without one, so the filter has
            // to fall back to the header.
            form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS").SetValue("U_MOClassCode", 0, "MECH");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS1");
            // Adds a line only when the data source holds none, so record 0 exists for matrix row
            // 1.
            if (lines.Size == 0) lines.InsertRecord(0);
            ((Gui.Matrix)form.Items.Item("DORBEFEN_PMS1").Specific).LoadFromDataSource();

            // Choosing TELEC, of class ELEC, on row 1's TempMO column must leave the line's
            // template empty.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_PMS1", "TempMO", "1", "TELEC" } });
            Assert.Equal("", lines.GetValue("U_MOTemplate", 0).Trim());

            // Choosing TMECH, of the header's class, must fill the line from the template's row.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_PMS1", "TempMO", "1", "TMECH" } });
            Assert.Equal("TMECH", lines.GetValue("U_MOTemplate", 0).Trim());
            Assert.Equal("MECH", lines.GetValue("U_MOClassCode", 0).Trim());
            Assert.Equal("PREV", lines.GetValue("U_MOCategoryCode", 0).Trim());
            Assert.Equal("PR", lines.GetValue("U_MOType", 0).Trim());
            Assert.Equal("HIGH", lines.GetValue("U_MOPriority", 0).Trim());
            // The numeric template fields come back from the line as text, so 36000 and 7200 are
            // compared as strings after trimming.
            Assert.Equal("36000", lines.GetValue("U_HoursPerDay", 0).Trim());
            Assert.Equal("7200", lines.GetValue("U_MODuration", 0).Trim());
            // Closes the company connection returned by FreshDatabase.Make.
            company.Disconnect();
        }
    }
}
