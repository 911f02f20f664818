/*
 * Runs the item costing screen against a PostgreSQL database made for the test process and checks
 * what its handlers write. The first test builds that database itself and installs the add-on's
 * tables through Setup.Update. It then seeds a costing whose warehouse 01 line differs from its
 * rolled costs, loads it into the form, calls the data event handler's load, update-before and
 * update-after methods through reflection, and reads the revaluation rows back with SQL. The
 * second test uses FreshDatabase, finds a costing through the form, then edits cells through the
 * SAPbouiCOM command runner and reads the refusals from the client's redirected output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using Npgsql;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The item costing screen (menu DORBEFEN_CITC, form DORBEFEN_ItmCst) on a database of its own with the
    /// add-on installed, opened behind the licence check: saving a changed costing of the company's cost
    /// category ("000") for the item's costing revision rolls the costing line into the rolled costs and
    /// revalues the item's stock in that warehouse to the new total cost.
    /// </summary>
    public class ItemCostingDataTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        /// <summary>
        /// The process id in the name keeps test processes that run at the same time from dropping
        /// or seeding each other's database.
        /// </summary>
        private static readonly string DatabaseName = "sbo_test_cost_itmcst_" + System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// Opens a new connection for each call. The DROP and CREATE go through the "postgres"
        /// database because PostgreSQL does not drop the database a session is connected to. The
        /// seed SQL relies on Npgsql running several semicolon-separated statements in one command.
        /// </summary>
        private static void Execute(string database, string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Always reads from the test database. Convert.ToString turns a null or DBNull result into
        /// an empty string, so a string_agg over no rows makes the assertion fail with an empty
        /// actual value rather than throwing. The invariant culture keeps the decimal point in
        /// "13.00".
        /// </summary>
        private static string Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return Convert.ToString(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Sets each property by name through reflection. A misspelt key makes GetProperty return
        /// null and the call throw. ObjectKey "C1" and type DORBEFEN_OITC match the seeded costing,
        /// and ActionSuccess is true for both phases.
        /// </summary>
        private static PBusinessObjectInfo Event(string formUid, bool before, Gui.BoEventTypes type)
        {
            var info = new Gui.BusinessObjectInfo();
            foreach (var value in new Dictionary<string, object> { { "FormUID", formUid }, { "FormTypeEx", "DORBEFEN_ItmCst" }, { "BeforeAction", before },
                { "ActionSuccess", true }, { "Type", "DORBEFEN_OITC" }, { "ObjectKey", "C1" }, { "EventType", type } })
                typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
            return new PBusinessObjectInfo(info);
        }

        [Fact]
        public void SavingAChangedCompanyCostingRevaluesTheItemInItsWarehouse()
        {
            // WITH (FORCE) ends other sessions still attached to a leftover database of the same
            // name, so the drop does not fail on them.
            Execute("postgres", "DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)");
            Execute("postgres", "CREATE DATABASE " + DatabaseName);
            // Set before Connect. Connect returns 0 on success, and the last error description
            // becomes the failure message otherwise.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            // Referencing a type from CylaLia.ProcessForce.Database loads that assembly before
            // Setup is given its file name. KeepAlive only keeps the expression from being
            // discarded.
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            new Setup(string.Empty, CylaLia.ProcessForce.Database.Tools.UDFInitializer.GetUDFs(), true, "CylaLia.ProcessForce.Database.dll",
                "CylaLia.ProcessForce.Database.Tables", "CylaLia.ProcessForce.Database.Reports", "CylaLia.ProcessForce.Database.Authorizations",
                "CylaLia.ProcessForce.Database.Actions", "CylaLia.ProcessForce.Database.Alerts")
            {
                GetCurrentDbNumber = () => 0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            }.Update();

            // A purchased item (no bill of materials) valued by moving average, costed per warehouse: its
            // company costing's line of warehouse 01 has its cost raised from 10 to 12 (fixed overhead 1),
            // while the rolled costs still hold the old 10.
            Execute(DatabaseName, @"UPDATE ""OADM"" SET ""PriceSys"" = 'Y';
                INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""EvalSystem"", ""AvgPrice"") VALUES ('BUY1', 'Bought item', 'A', 10);
                INSERT INTO ""OITW"" (""ItemCode"", ""WhsCode"", ""AvgPrice"") VALUES ('BUY1', '01', 10), ('BUY1', '02', 10);
                INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('BUY1', 'BUY1', 'BUY1');
                INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_ParentItemCode"", ""U_IsCostingDefault"") VALUES ('BUY1', 1, 'R1', 'BUY1', 'Y');
                INSERT INTO ""@DORBEFEN_OITC"" (""Code"", ""Name"", ""U_ItemCode"", ""U_RevCode"", ""U_CostCategoryCode"") VALUES ('C1', 'C1', 'BUY1', 'R1', '000');
                INSERT INTO ""@DORBEFEN_ITC1"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_Type"", ""U_ItemCost"", ""U_FixOH"", ""U_Total"") VALUES
                    ('C1', 1, 'Y', '01', 'ML', 12, 1, 10), ('C1', 2, 'Y', '02', 'ML', 10, 0, 10);
                INSERT INTO ""@DORBEFEN_ITC5"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_ATLMaterial"", ""U_ATLTotal"", ""U_TCMaterial"", ""U_TCTotal"") VALUES
                    ('C1', 1, 'Y', '01', '10', '10', '10', '10'), ('C1', 2, 'Y', '02', '10', '10', '10', '10');");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The handlers are registered first so that events raised while the form loads already
            // reach them.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CITC").LoadForm();
            var shown = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
            // GetByKey returns 0 when C1 is found; LoadToForm then fills the form's data sources
            // with that costing.
            Assert.True(shown.GetByKey("C1") == 0, shown.ErrorDescription);
            shown.LoadToForm(form);

            // throwOnError true makes a wrong type name fail here instead of returning null.
            // CreateInstance with true also accepts a non-public constructor.
            Type handlerType = ui.GetType("CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting.ItemCostingDataEventHandler", true);
            object handler = Activator.CreateInstance(handlerType, true);
            // The same handler instance receives all three calls, in the order a save raises them,
            // so anything it keeps on itself between the load and the update is shared.
            handlerType.GetMethod("OnFormDataLoadAfter").Invoke(handler, new object[] { Event(form.UniqueID, false, Gui.BoEventTypes.et_FORM_DATA_LOAD) });
            handlerType.GetMethod("OnFormDataUpdateBefore").Invoke(handler, new object[] { Event(form.UniqueID, true, Gui.BoEventTypes.et_FORM_DATA_UPDATE) });
            handlerType.GetMethod("OnFormDataUpdateAfter").Invoke(handler, new object[] { Event(form.UniqueID, false, Gui.BoEventTypes.et_FORM_DATA_UPDATE) });

            // Warehouse 01 becomes item cost 12 plus fixed overhead 1, that is 13.00, against a
            // rolled 10. Warehouse 02 keeps 10 against 10, so exactly one revaluation line is
            // expected.
            Assert.Equal("01 13.00 Y", Scalar(@"SELECT string_agg(concat_ws(' ', l.""WhsCode"", l.""Price""::numeric(10,2), h.""U_CreatedByPF""), ', ') FROM ""OMRV"" h JOIN ""MRV1"" l ON l.""DocEntry"" = h.""DocEntry"""));
            company.Disconnect();
        }

        // A found costing's lines lock their cells by type, through the handler's column numbers (the row
        // number column 0): a price list line opens its "when zero" price and locks its item cost; a manual
        // line locks its "when zero" price.
        [Fact]
        public void AFoundCostingLocksItsLinesCellsByType()
        {
            var company = CylaLia.ProcessForce.Tests.API.FreshDatabase.Make("sbo_test_costing_itc", "Costing.ItemCosting", "Configuration", "BillOfMaterials");
            try
            {
                var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery(@"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""EvalSystem"") VALUES ('BUY1', 'Bought item', 'A');
                    INSERT INTO ""OITW"" (""ItemCode"", ""WhsCode"") VALUES ('BUY1', '01'), ('BUY1', '02');
                    INSERT INTO ""@DORBEFEN_OITC"" (""Code"", ""Name"", ""U_ItemCode"", ""U_CostCategoryCode"") VALUES ('C1', 'C1', 'BUY1', '001');
                    INSERT INTO ""@DORBEFEN_ITC1"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_Type"") VALUES ('C1', 1, 'Y', '01', 'ML'), ('C1', 2, 'Y', '02', 'PL')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Fetched once and reused for every cell edit below.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CITC").LoadForm();
                application.ActivateMenuItem("1281");
                form.DataSources.DBDataSources.Item("@DORBEFEN_OITC").SetValue("U_ItemCode", 0, "BUY1");
                form.Items.Item("1").Click();
                // OK mode shows that searching by item code BUY1 found and loaded C1.
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

                // What the stand-in client refuses is read from its output.
                PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
                var log = new System.IO.StringWriter();
                output.SetValue(null, log);
                // Writes 7 into three cells. Row 2 is the PL line, so its "when zero" price takes
                // the value and its item cost is refused. Row 1 is the ML line, so its "when zero"
                // price is refused. That gives exactly two errors, in this order.
                foreach (var (col, row) in new[] { ("whenZeroCol", "2"), ("itmCstCol", "2"), ("whenZeroCol", "1") })
                    run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "CstDtsMtx", col, row, "7" } });
                // Restored before asserting, so the client's later output goes back to the console
                // even when the assertion fails.
                output.SetValue(null, Console.Out);
                Assert.Equal("ERROR: cell itmCstCol 2 is not editable|ERROR: cell whenZeroCol 1 is not editable", string.Join("|", log.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)));
            }
            finally
            {
                // Disconnects in finally so a failed assertion still releases the company
                // connection.
                company.Disconnect();
            }
        }
    }
}
