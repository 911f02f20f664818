// The PM schedule screen: a maintainable item picked in the header's list becomes the schedule's item,
// with its description, class and category; one picked on a serviced item line fills the line, which
// starts the next day; a meter type picked on a line with no item keeps the line's class and category;
// a task picked on a task line fills the line and brings the task's checklist.
using System.Collections.Generic;
using System.Linq;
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
    /// Each fact seeds its own database through the returned company's recordset, then opens the
    /// schedule form and drives one pick through Commands.Run.
    /// </summary>
    public class PMScheduleMaintainableItemPickTests
    {
        [Fact]
        public void TheItemPickedBecomesTheSchedulesItemWithItsClassAndCategory()
        {
            // Seeds one maintainable item whose description, class and category the header pick
            // must copy.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmsmi", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\", \"U_MICategory\") VALUES ('PUMP1', 'PUMP1', 'Feed pump', 'PUMPS', 'CENTRIF')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // A header pick takes three arguments: the form, the edit item MiCodeTbx and the
            // value. It has no column or row, unlike the matrix picks below.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "PUMP1" } });

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS");
            Assert.Equal("PUMP1", header.GetValue("U_MICode", 0).Trim());
            Assert.Equal("Feed pump", header.GetValue("U_MIName", 0).Trim());
            // The item's U_MIClass and U_MICategory arrive in the header's U_MIClassCode and
            // U_MICategoryCode, and its U_Description in U_MIName.
            Assert.Equal("PUMPS", header.GetValue("U_MIClassCode", 0).Trim());
            Assert.Equal("CENTRIF", header.GetValue("U_MICategoryCode", 0).Trim());
        }

        [Fact]
        public void TheItemPickedOnAServicedLineFillsTheLine()
        {
            // The item seeded here has a class but no category, and only its code, description,
            // class and the start date are checked.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmsline", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\") VALUES ('FAN2', 'FAN2', 'Exhaust fan', 'FANS')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS1");
            // Adds a line only when none exists, so matrix row 1 maps to record 0.
            if (lines.Size == 0) lines.InsertRecord(0);
            ((Gui.Matrix)form.Items.Item("DORBEFEN_PMS1").Specific).LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Picks FAN2 in the MICode column of row 1 of the serviced item matrix.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_PMS1", "MICode", "1", "FAN2" } });

            Assert.Equal("FAN2", lines.GetValue("U_MICode", 0).Trim());
            Assert.Equal("Exhaust fan", lines.GetValue("U_Description", 0).Trim());
            Assert.Equal("FANS", lines.GetValue("U_MIClassCode", 0).Trim());
            // The expected start is the company date plus one day, in yyyyMMdd form. A company
            // date of 31 January 2025 gives 20250201.
            Assert.Equal(ConnectionHolder.GetCompanyDate().AddDays(1).ToString("yyyyMMdd"), lines.GetValue("U_StartingDate", 0).Trim());
        }

        [Fact]
        public void TheMeterTypePickedOnAServicedLineWithoutAnItemKeepsTheLinesClassAndCategory()
        {
            // Seeds meter type HOURS and item PUMP1, whose first meter line refers to HOURS. The
            // line below is never given PUMP1, so the pick meets a line with no item.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmsemt", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OEMT\" (\"Code\", \"Name\", \"U_MeterUnit\") VALUES ('HOURS', 'HOURS', 'H'); " +
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_MIClass\", \"U_MICategory\") VALUES ('PUMP1', 'PUMP1', 'PUMPS', 'CENTRIF'); " +
                "INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\") VALUES ('PUMP1', 1, 'HOURS')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS1");
            if (lines.Size == 0) lines.InsertRecord(0);
            // Sets the line's class and category by hand and leaves its item code empty, which is
            // the case the meter type pick must not disturb.
            lines.SetValue("U_MIClassCode", 0, "PUMPS");
            lines.SetValue("U_MICategoryCode", 0, "CENTRIF");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_PMS1").Specific).LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Picks HOURS in the EMType column of row 1.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_PMS1", "EMType", "1", "HOURS" } });

            Assert.Equal("HOURS", lines.GetValue("U_EMType", 0).Trim());
            Assert.Equal("PUMPS", lines.GetValue("U_MIClassCode", 0).Trim());
            // Class and category still reading PUMPS and CENTRIF shows the pick neither cleared
            // nor replaced them.
            Assert.Equal("CENTRIF", lines.GetValue("U_MICategoryCode", 0).Trim());
        }

        [Fact]
        public void TheTaskPickedOnATaskLineBringsItsChecklist()
        {
            // Seeds task LUBE, with a duration of 1800 and two people, and one checklist row
            // OILLVL in TSK1 under the same Code.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmstask", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OTSK\" (\"Code\", \"Name\", \"U_Description\", \"U_EstimatedDuration\", \"U_PeopleRequired\") VALUES ('LUBE', 'LUBE', 'Lubricate', 1800, 2); " +
                "INSERT INTO \"@DORBEFEN_TSK1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_CheckCode\", \"U_CheckScope\") VALUES ('LUBE', 1, 1, 1, 'OILLVL', 'Check the oil level')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource tasks = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS2");
            if (tasks.Size == 0) tasks.InsertRecord(0);
            ((Gui.Matrix)form.Items.Item("DORBEFEN_PMS2").Specific).LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Picks LUBE in the TaskCode column of row 1 of the task matrix DORBEFEN_PMS2.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_PMS2", "TaskCode", "1", "LUBE" } });

            Assert.Equal("LUBE", tasks.GetValue("U_TaskCode", 0).Trim());
            Assert.Equal("Lubricate", tasks.GetValue("U_TaskName", 0).Trim());
            // The checklist is read from a separate data source, PMS3, which the pick fills
            // besides the task line itself.
            Gui.DBDataSource checklist = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS3");
            // Searches every checklist record for the pair OILLVL and its scope, so the check
            // holds wherever the row lands.
            Assert.Contains(Enumerable.Range(0, checklist.Size), i => checklist.GetValue("U_CheckCode", i).Trim() == "OILLVL" && checklist.GetValue("U_CheckScope", i).Trim() == "Check the oil level");
        }
    }
}
