// The maintainable item screen's line lists (MaintainableItemQueries, MaintainableItemEventHandler.2.2): an aspect
// of the row's class and a point of the item not yet paired with the row's aspect are picked in the data selector
// onto the item's lines (MaintainableItemEventHandler.15); the other lists' texts, formatted as their callers
// format them, run and give the columns the callers caption and the picks read.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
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
    public class MaintainableItemLineListsTests
    {
        static Company Make(string database)
        {
            Company company = FreshDatabase.Make(database, "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Inspection", "PlantMaintenance.EffectiveMeterType", "CommonMasterData.Class");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OCLS\" (\"Code\", \"Name\", \"U_Description\") VALUES ('AC1', 'AC1', 'Rotating parts')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OIAS\" (\"Code\", \"Name\", \"U_Description\", \"U_ClassCode\", \"U_MeterUnit\") VALUES " +
                "('AAA', 'AAA', 'Other class', 'AC2', 'C'), ('VIB', 'VIB', 'Vibration', 'AC1', 'MM')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('MI1', 'MI1')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT5\" (\"Code\", \"LineId\", \"U_AspectClassCode\") VALUES ('MI1', 1, 'AC1')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT4\" (\"Code\", \"LineId\", \"U_PointId\", \"U_PointDescription\", \"U_PointType\", \"U_PointTypeDescription\") VALUES " +
                "('MI1', 1, 'P1', 'Point one', 'PT1', 'Type one'), ('MI1', 2, 'P2', 'Point two', 'PT2', 'Type two')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_PointId\") VALUES ('MI1', 1, 'VIB', 'P1'), ('MI1', 2, 'VIB', '')");
            return company;
        }

        [Fact]
        public void AnAspectAndAPointArePickedOntoTheItemsLines()
        {
            Company company = Make("sbo_test_s29_s29miq_lines");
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
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                Gui.DBDataSource aspects = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT5");
                Assert.Equal("VIB", aspects.GetValue("U_Aspect", 0).Trim());
                Assert.Equal("Rotating parts", aspects.GetValue("U_AspectClassDescription", 0).Trim());
                Assert.Equal("MM", aspects.GetValue("U_Uom", 0).Trim());

                // The second aspect point row's list leaves out P1, which the first row pairs with the same aspect.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MIT6", "PointId", "2", "P2" } });
                selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                Gui.DBDataSource aspectPoints = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT6");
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
        public void TheOtherListsRunWithTheirCallersColumns()
        {
            Company company = Make("sbo_test_s29_s29miq_texts");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OEMT\" (\"Code\", \"Name\", \"U_EntryType\", \"U_MeterUnit\") VALUES ('RUNH', 'RUNH', 'R', 'H')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_MeterUnit\") VALUES ('PH1', 'PH1', 'H')");
                var texts = new ResourceManager("CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem.MaintainableItemQueries",
                    Assembly.Load("CylaLia.ProcessForce.UI"));
                string classes = "Code U_Description U_ClassCode ClassDescription";
                var lists = new[]
                {
                    new { Key = "GetMIPointTypes", Args = new object[] { "--", "" }, Columns = classes, Rows = 0 },
                    new { Key = "GetMIMethods", Args = new object[] { "", "AC1" }, Columns = classes, Rows = 0 },
                    new { Key = "GetMIConditions", Args = new object[] { "--", "" }, Columns = classes, Rows = 0 },
                    new { Key = "GetMIAspects", Args = new object[] { "--", "" }, Columns = classes + " U_MeterUnit", Rows = 2 },
                    new { Key = "GetMESIPCodes", Args = new object[] { "O" }, Columns = "Code U_Description U_Class U_Category", Rows = 0 },
                    new { Key = "GetLinkedMI", Args = new object[] { "MI1', N'PH1" }, Columns = "Code U_Description U_MIClass U_MICategory U_MIType TypeName U_MIStatus StatusName U_Branch BranchName U_Department DepartmentName", Rows = 2 },
                    new { Key = "GetPhysicalMICodes", Args = new object[] { "RUNH" }, Columns = "Code U_Description U_MIType TypeName U_MIStatus StatusName U_ResourceCode U_ItemCode U_EquipmentCard U_FixedAssetNo U_EntryType", Rows = 1 },
                };
                foreach (var list in lists)
                {
                    rs.DoQuery(string.Format(texts.GetString(list.Key), list.Args));
                    Assert.Equal(list.Columns, string.Join(" ", Enumerable.Range(0, rs.Fields.Count).Select(i => rs.Fields.Item(i).Name)));
                    Assert.Equal(list.Rows, rs.RecordCount);
                }
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
