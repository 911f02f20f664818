// The maintainable item screen's line lists (MaintainableItemQueries, MaintainableItemEventHandler.OnChooseFromListBefore), opened
// from their columns and picked in the data selector onto the item's lines (MaintainableItemEventHandler.OnDataSelectionAfter): an
// aspect of the row's class, a point of the item not yet paired with the row's aspect; on a points row a point type
// of the row's class, an output MES inspection point and an item of the row's linked class other than the item.
// The order template lists of the aspects and aspect points rows, and an aspect point row's aspect taken with its
// limits and templates from the item's aspects, picked in the data selector; the lists the client fills itself
// (MaintainableItemEventHandler.OnChooseFromListAfter): a fixed asset (items that are no asset refused) and an aspect row's class.
// A meter row's physical meter list and its physical meter connection offer the items of the meter type's unit.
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
    /// Each test builds a database under its own name. Two of them drive the client through
    /// ClientUser and the others through the reflected Commands.Run. Every test opens
    /// DORBEFEN_MainItem and loads item MI1.
    /// </summary>
    public class MaintainableItemLineListsTests
    {
        /// <summary>
        /// Builds the shared fixture: class AC1; aspects VIB of class AC1 and AAA of class AC2; and
        /// item MI1. MI1 has one aspect row of class AC1, points P1 and P2, and two aspect point
        /// rows both for VIB. The first aspect point row is paired with P1 and the second has no
        /// point. This gives row 2's point list P1 to leave out and lets the aspect list filter out
        /// AAA by its class.
        /// </summary>
        static Company Make(string database)
        {
            Company company = FreshDatabase.Make(database, "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Inspection", "PlantMaintenance.EffectiveMeterType", "CommonMasterData.Class",
                "PlantMaintenance.MaintenanceOrderTemplate");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // AC1's description is what an aspect pick copies into the row's class description,
            // expected later as Rotating parts.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OCLS\" (\"Code\", \"Name\", \"U_Description\") VALUES ('AC1', 'AC1', 'Rotating parts')");
            // VIB's unit MM is expected in the aspect row's U_Uom after the pick.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OIAS\" (\"Code\", \"Name\", \"U_Description\", \"U_ClassCode\", \"U_MeterUnit\") VALUES " +
                "('AAA', 'AAA', 'Other class', 'AC2', 'C'), ('VIB', 'VIB', 'Vibration', 'AC1', 'MM')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('MI1', 'MI1')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT5\" (\"Code\", \"LineId\", \"U_AspectClassCode\") VALUES ('MI1', 1, 'AC1')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT4\" (\"Code\", \"LineId\", \"U_PointId\", \"U_PointDescription\", \"U_PointType\", \"U_PointTypeDescription\") VALUES " +
                "('MI1', 1, 'P1', 'Point one', 'PT1', 'Type one'), ('MI1', 2, 'P2', 'Point two', 'PT2', 'Type two')");
            // Both rows name aspect VIB: row 1 with P1, row 2 with an empty point, ready to be
            // picked.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_PointId\") VALUES ('MI1', 1, 'VIB', 'P1'), ('MI1', 2, 'VIB', '')");
            return company;
        }

        [Fact]
        public void ThePhysicalMeterListAndConnectionOfferTheItemsOfTheMeterTypesUnit()
        {
            // This test does not call Make. It needs the meter reading, effective meter type,
            // priority and configuration parts instead of the class and aspect data.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_physmeters", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.MeterReading", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority", "Configuration");
            // Meter type EMT1 has entry type D and unit H. The connection list is expected to show
            // the D.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OEMT\" (\"Code\", \"Name\", \"U_EntryType\", \"U_MeterUnit\") VALUES ('EMT1', 'EMT1', 'D', 'H')");
            // The three items differ only in their unit: MI1 has none, MI3 has H (the same as
            // EMT1) and MI4 has KM. So MI3 is the one item a list kept to unit H offers.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_MeterUnit\") VALUES ('MI1', 'MI1', ''), ('MI3', 'MI3', 'H'), ('MI4', 'MI4', 'KM')");
            // MI1's single meter row uses EMT1, so row 1 is the row whose lists are opened below.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\") VALUES ('MI1', 1, 'EMT1')");
            // ClientUser.Open returns the form's unique ID, and Do runs a client command by name
            // with string arguments.
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_MainItem");
            // Menu 1281, the typed code and a press on item 1 load MI1 into the form, as the other
            // tests do by hand.
            user.Do("menu", "1281");
            user.Do("set", form, "MiCodeTbx", "MI1");
            user.Do("press", form, "1");

            // The list is given the meter type's unit, the connection the meter type.
            user.Do("choose", form, "DORBEFEN_MIT1", "PhsMICode", "1", "MI3");
            Gui.DataTable offered = user.Form("DORBEFEN_DataSelector").DataSources.DataTables.Item("dataTable");
            // The row count and the first code are joined into one string, so one assertion checks
            // both: exactly one row, MI3.
            Assert.Equal("1 MI3", offered.Rows.Count + " " + offered.GetValue("Code", 0));
            // The selector is closed with its cancel button, so nothing is picked before the
            // connection list opens.
            user.Do("press", user.Form("DORBEFEN_DataSelector").UniqueID, "cancelBtn");
            // A right click on row 1's EmType cell, then the PhysicalMeterConnection menu, opens
            // the connection list for meter type EMT1.
            user.Do("rclick", form, "DORBEFEN_MIT1", "EmType", "1");
            user.Do("menu", "PhysicalMeterConnection");
            offered = user.Form("DORBEFEN_DataSelector").DataSources.DataTables.Item("dataTable");
            // Again one row, MI3, and this time it also carries EMT1's entry type D.
            Assert.Equal("1 MI3 D", offered.Rows.Count + " " + offered.GetValue("Code", 0) + " " + offered.GetValue("U_EntryType", 0));
            company.Disconnect();
        }

        [Fact]
        public void AnAspectAndAPointArePickedOntoTheItemsLines()
        {
            Company company = Make("sbo_test_plantmaintenance_lines");
            // The try/finally disconnects the company even when an assertion fails.
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "MI1";
                form.Items.Item("1").Click();

                // The aspect list holds the aspects of the row's class (AC1) only.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MIT5", "Aspect", "1", "VIB" } });
                // The choose command leaves the data selector as the active form, so the test
                // takes it from there.
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Pressing grid with 0 selects the first grid row, and selectBtn writes it back to
                // the row. With the list kept to AC1, that first row is VIB.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                Gui.DBDataSource aspects = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT5");
                Assert.Equal("VIB", aspects.GetValue("U_Aspect", 0).Trim());
                // The pick copies more than the code: it also writes AC1's description and VIB's
                // unit MM.
                Assert.Equal("Rotating parts", aspects.GetValue("U_AspectClassDescription", 0).Trim());
                Assert.Equal("MM", aspects.GetValue("U_Uom", 0).Trim());

                // The second aspect point row's list leaves out P1, which the first row pairs with the same aspect.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MIT6", "PointId", "2", "P2" } });
                selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // P1 is left out, so grid row 0 is P2.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                Gui.DBDataSource aspectPoints = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT6");
                // Index 1 is the second aspect point row (LineId 2). Its point description and
                // type description come from MI1's point row for P2.
                Assert.Equal("P2", aspectPoints.GetValue("U_PointId", 1).Trim());
                Assert.Equal("Point two", aspectPoints.GetValue("U_PointDescription", 1).Trim());
                Assert.Equal("Type two", aspectPoints.GetValue("U_PointTypeDescription", 1).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void APointListOpensWhenAnotherRowsPointOfTheAspectHoldsABrace()
        {
            Company company = Make("sbo_test_plantmaintenance_pointbrace");
            try
            {
                // Both updates run before the client loads MI1, so the form opens with P{1} in the
                // point row and in the first aspect point row.
                ClientUser.Rows(company, "UPDATE \"@DORBEFEN_MIT4\" SET \"U_PointId\" = 'P{1}' WHERE \"LineId\" = 1");
                ClientUser.Rows(company, "UPDATE \"@DORBEFEN_MIT6\" SET \"U_PointId\" = 'P{1}' WHERE \"LineId\" = 1");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_MainItem");
                user.Do("menu", "1281");
                user.Do("set", form, "MiCodeTbx", "MI1");
                user.Do("press", form, "1");

                // The second aspect point row's list leaves out P{1}, which the first row pairs with the same aspect.
                user.Do("choose", form, "DORBEFEN_MIT6", "PointId", "2", "P2");
                Gui.DataTable offered = user.Form("DORBEFEN_DataSelector").DataSources.DataTables.Item("dataTable");
                // Exactly one row, P2. The list opened despite the brace and left P{1} out, as P1
                // is left out in the test before.
                Assert.Equal("1 P2", offered.Rows.Count + " " + offered.GetValue("U_PointId", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void APointTypeAnMESPointAndALinkedItemArePickedOntoThePointsRow()
        {
            Company company = Make("sbo_test_plantmaintenance_points");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OCLS\" (\"Code\", \"Name\", \"U_Description\") VALUES ('PC1', 'PC1', 'Pressure points')");
                // PT0 belongs to class PC2 and PT1 to PC1. Since the point row is set to class PC1
                // below, PT1 is the only point type expected.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIPT\" (\"Code\", \"Name\", \"U_Description\", \"U_ClassCode\") VALUES ('PT0', 'PT0', 'Other class', 'PC2'), ('PT1', 'PT1', 'Pressure', 'PC1')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIP\" (\"Code\", \"Name\", \"U_Description\", \"U_Category\", \"U_DirectionType\") VALUES " +
                    "('IPI', 'IPI', 'Inlet', 'IN', 'I'), ('IPO', 'IPO', 'Outlet', 'OUT', 'O')");
                rs.DoQuery("UPDATE \"@DORBEFEN_OMIT\" SET \"U_MIClass\" = 'LC1' WHERE \"Code\" = 'MI1'");
                // MI1 and MI2 are of linked class LC1, and MI3 is of LC2. With MI1 left out as the
                // item itself, MI2 is the only linked item left.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_MIClass\", \"U_MICategory\") VALUES ('MI2', 'MI2', 'LC1', 'LCAT'), ('MI3', 'MI3', 'LC2', '')");
                // Point row 1 gets class PC1 and linked class LC1, which the three lists below are
                // kept to.
                rs.DoQuery("UPDATE \"@DORBEFEN_MIT4\" SET \"U_ClassCode\" = 'PC1', \"U_LinkedMIClassCode\" = 'LC1' WHERE \"Code\" = 'MI1' AND \"LineId\" = 1");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "MI1";
                form.Items.Item("1").Click();
                Gui.DBDataSource points = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT4");

                // Each list opens the data selector from its column; its first row is the one the list keeps:
                // the point type of the row's class (as the method and condition lists keep their class's), the
                // output MES point of a point row, and the items of the row's linked class but the item itself.
                foreach (var column in new[] { "PointType", "MESIPCode", "LinkedMI" })
                {
                    // Each column's list is opened on row 1, and grid row 0 is then taken as that
                    // list's only entry.
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MIT4", column, "1", "x" } });
                    Gui.Form selector = application.Forms.ActiveForm;
                    Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                    run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                    run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                }
                // Besides the codes, the pick copies PT1's description, PC1's class description,
                // IPO's description and category OUT, and MI2's category LCAT.
                Assert.Equal("PT1", points.GetValue("U_PointType", 0).Trim());
                Assert.Equal("Pressure", points.GetValue("U_PointTypeDescription", 0).Trim());
                Assert.Equal("Pressure points", points.GetValue("U_ClassDescription", 0).Trim());
                Assert.Equal("IPO", points.GetValue("U_MESIPCode", 0).Trim());
                Assert.Equal("Outlet", points.GetValue("U_MESIPDescription", 0).Trim());
                Assert.Equal("OUT", points.GetValue("U_MESIPCategory", 0).Trim());
                Assert.Equal("MI2", points.GetValue("U_LinkedMICode", 0).Trim());
                Assert.Equal("LCAT", points.GetValue("U_LinkedMICategory", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
        [Fact]
        public void OrderTemplatesAndAnAspectArePickedOntoTheAspectRows()
        {
            Company company = Make("sbo_test_plantmaintenance_templates");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // MOT1 is the only order template in the database, so it is grid row 0 in each
                // template list.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMOT\" (\"Code\", \"Name\", \"U_ProblemCode\") VALUES ('MOT1', 'MOT1', 'LEAK')");
                // The aspect row gets VIB with its description, nominal value 5 and maximum
                // standard template MOT2. The aspect pick on the aspect point row is expected to
                // carry these across.
                rs.DoQuery("UPDATE \"@DORBEFEN_MIT5\" SET \"U_Aspect\" = 'VIB', \"U_AspectDescription\" = 'Vibration', \"U_NominalValue\" = 5, \"U_MaxStdWO\" = 'MOT2' WHERE \"Code\" = 'MI1'");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "MI1";
                form.Items.Item("1").Click();

                // A template on the aspect row, the aspect on the second aspect point row, then a template on that row.
                foreach (var (matrix, column) in new[] { ("DORBEFEN_MIT5", "AspMinSWO"), ("DORBEFEN_MIT6", "Aspect"), ("DORBEFEN_MIT6", "AspMaxExWO") })
                {
                    // The aspect row is MIT5 row 1. Both MIT6 picks go to row 2, the aspect point
                    // row that has no point.
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, matrix, column, matrix == "DORBEFEN_MIT5" ? "1" : "2", "x" } });
                    Gui.Form selector = application.Forms.ActiveForm;
                    Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                    run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                    run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                }
                Gui.DBDataSource aspects = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT5");
                // MOT1, the template picked on the aspect row, lands in its minimum standard
                // template.
                Assert.Equal("MOT1", aspects.GetValue("U_MinStdWO", 0).Trim());
                Gui.DBDataSource aspectPoints = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT6");
                Assert.Equal("VIB", aspectPoints.GetValue("U_Aspect", 1).Trim());
                Assert.Equal("Vibration", aspectPoints.GetValue("U_AspectDescription", 1).Trim());
                // The nominal value is read as text and parsed with the invariant culture, so it
                // compares as the number 5.
                Assert.Equal(5, double.Parse(aspectPoints.GetValue("U_NominalValue", 1), System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal("MOT2", aspectPoints.GetValue("U_MaxStdWO", 1).Trim());
                // Row 2 holds MOT2 copied from the aspect and MOT1 from its own template pick.
                Assert.Equal("MOT1", aspectPoints.GetValue("U_MaxExtremeWO", 1).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AFixedAssetAndAnAspectClassAreTakenFromTheirLists()
        {
            Company company = Make("sbo_test_plantmaintenance_standard");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // PRESS is an ordinary item (AssetItem N) and FA1 is an asset item (Y).
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"AssetItem\") VALUES ('PRESS', 'Press', 'N'), ('FA1', 'Press asset', 'Y')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OCLS\" (\"Code\", \"Name\", \"U_Description\") VALUES ('AC9', 'AC9', 'Static parts')");
                rs.DoQuery("UPDATE \"@DORBEFEN_MIT5\" SET \"U_Aspect\" = 'VIB', \"U_AspectDescription\" = 'Vibration' WHERE \"Code\" = 'MI1'");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "MI1";
                form.Items.Item("1").Click();
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT");

                // The fixed asset list keeps the asset items only: an item that is no asset is not there.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "FixANoTbx", "PRESS" } });
                // Picking PRESS leaves the fixed asset number empty. Picking FA1 then writes it.
                Assert.Equal("", header.GetValue("U_FixedAssetNo", 0).Trim());
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "FixANoTbx", "FA1" } });
                Assert.Equal("FA1", header.GetValue("U_FixedAssetNo", 0).Trim());

                // A new class on the aspect row takes the row's aspect, which belonged to the former class, away.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MIT5", "AspClass", "1", "AC9" } });
                Gui.DBDataSource aspects = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT5");
                Assert.Equal("AC9", aspects.GetValue("U_AspectClassCode", 0).Trim());
                Assert.Equal("", aspects.GetValue("U_Aspect", 0).Trim());
                Assert.Equal("", aspects.GetValue("U_AspectDescription", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
