// The meter readings' queries (MeterReadingResources): the task screen's meter type list offers only the
// meter types of the line's maintainable item, and the effective and physical meter readings histories
// list an item's readings once it (and its meter type or physical meter) is chosen.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class MeterReadingQueriesTests
    {
        /// <summary>
        /// Set by Make and read by Run, so Make must be called before any Run in a test.
        /// </summary>
        static Gui.Application application;

        /// <summary>
        /// Builds the database with the listed objects, seeds items MI1 and MI2 and meter types
        /// RUNH and KM, runs each extra statement given, then connects the UI and registers events.
        /// </summary>
        static Company Make(string database, params string[] sql)
        {
            Company company = FreshDatabase.Make(database, "PlantMaintenance.Task", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.MeterReading", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('MI1', 'MI1'), ('MI2', 'MI2')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OEMT\" (\"Code\", \"Name\") VALUES ('RUNH', 'RUNH'), ('KM', 'KM')");
            // The extra statements run after the base rows, so they may use MI1, MI2, RUNH and KM.
            foreach (var q in sql) rs.DoQuery(q);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return company;
        }

        /// <summary>
        /// The first argument is the command name and the rest form its argument list:
        /// Run("choose", id, "MiCode", "MI1") passes [id, MiCode, MI1].
        /// </summary>
        static void Run(params string[] args)
        {
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, args[0], new List<string>(System.Linq.Enumerable.Skip(args, 1)) });
        }

        [Fact]
        public void TheTaskMeterTypeListOffersTheItemsMeterTypesOnly()
        {
            // MI1 has only a RUNH meter and MI2 only a KM meter.
            Company company = Make("sbo_test_plantmaintenance_task",
                "INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\") VALUES ('MI1', 1, 'RUNH'), ('MI2', 1, 'KM')");
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
                Gui.DBDataSource line = form.DataSources.DBDataSources.Item("@DORBEFEN_TSK1");
                line.InsertRecord(0);
                line.SetValue("U_MICode", 0, "MI1");
                ((Gui.Matrix)form.Items.Item("DORBEFEN_TSK1").Specific).LoadFromDataSource();

                // KM belongs to MI2, not to the line's MI1, so the pick leaves the meter type
                // empty, while RUNH is taken.
                Run("choose", form.UniqueID, "DORBEFEN_TSK1", "MeterType1", "1", "KM");
                Assert.Equal("", line.GetValue("U_MeterType", 0).Trim());
                Run("choose", form.UniqueID, "DORBEFEN_TSK1", "MeterType1", "1", "RUNH");
                Assert.Equal("RUNH", line.GetValue("U_MeterType", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheEffectiveHistoryListsTheItemsReadingsOfTheMeterType()
        {
            Company company = Make("sbo_test_plantmaintenance_eff",
                "INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MeterType\", \"U_Date\", \"U_Time\", \"U_Reading\") VALUES " +
                "(1, 1, 'MI1', 'RUNH', '2026-03-01', 800, 12.5), (2, 2, 'MI1', 'KM', '2026-03-02', 900, 40), (3, 3, 'MI2', 'RUNH', '2026-03-03', 1000, 7)",
                "INSERT INTO \"@DORBEFEN_MRD1\" (\"DocEntry\", \"LineId\", \"U_MICode\", \"U_MeterType\", \"U_Inherited\", \"U_Reading\") VALUES (3, 1, 'MI1', 'RUNH', 'Y', 7)");
            try
            {
                Gui.Form report = FormDispatcher.Dispatch("DORBEFEN_EfMetReads").LoadForm();
                Run("choose", report.UniqueID, "MiCode", "MI1");
                Run("set", report.UniqueID, "MetTypeCmb", "RUNH");

                Gui.DataTable history = report.DataSources.DataTables.Item("ReadHisDt");
                // Two rows for MI1 on RUNH: the inherited 7 from document 3 and the own 12.5 from
                // document 1; the KM reading and MI2's own reading are left out.
                Assert.Equal(2, history.Rows.Count);
                // The later-dated document 3 comes first; readings show three decimals, and the
                // stored time 800 shows as 8:00.
                Assert.Equal("7.000", history.GetValue("Reading", 0));
                Assert.Equal("Y", history.GetValue("Inherited", 0));
                Assert.Equal("12.500", history.GetValue("Reading", 1));
                Assert.Equal("8:00", history.GetValue("Time", 1));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ThePhysicalHistoryListsTheItemsReadingsOfThePhysicalMeter()
        {
            // Document 1 read MI1 through physical meter MI2; document 2 has no physical meter.
            Company company = Make("sbo_test_plantmaintenance_phys",
                "INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_PhysicalMICode\", \"U_MeterType\", \"U_Date\", \"U_Time\", \"U_Reading\") VALUES " +
                "(1, 1, 'MI1', 'MI2', 'RUNH', '2026-03-01', 800, 12.5), (2, 2, 'MI1', '', 'KM', '2026-03-02', 900, 40)");
            try
            {
                Gui.Form report = FormDispatcher.Dispatch("DORBEFEN_PhMetReads").LoadForm();
                Run("choose", report.UniqueID, "MiCode", "MI1");
                Run("set", report.UniqueID, "PhsMetCmb", "MI2");

                Gui.DataTable history = report.DataSources.DataTables.Item("ReadHisDt");
                // Only document 1 matches MI1 with physical meter MI2, and its meter type RUNH
                // shows in the EMType column.
                Assert.Equal(1, history.Rows.Count);
                Assert.Equal("MI1", history.GetValue("MiCode", 0));
                Assert.Equal("12.500", history.GetValue("Reading", 0));
                Assert.Equal("RUNH", history.GetValue("EMType", 0));
            }
            finally
            {
                // Disconnects the Company even when an assertion above fails.
                company.Disconnect();
            }
        }
    }
}
