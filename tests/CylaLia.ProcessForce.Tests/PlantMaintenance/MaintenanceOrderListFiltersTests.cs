// The maintenance order screen (form DORBEFEN_MainOrd): the MI category, MO category and material
// list boxes offer only the categories of the order's MI / MO class and the lists of its material list class
// (the route's list once a route order is chosen);
// the meter type column of the checklist and route checklist offers only the meter types of the line's item.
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
    /// <summary>
    /// Builds one database and one form, then checks each list in turn: the three header boxes, the
    /// route material list box, and the meter type column of the two checklist matrices.
    /// </summary>
    public class MaintenanceOrderListFiltersTests
    {
        [Fact]
        public void TheOrdersListsOfferOnlyWhatItsClassesAndItemsAllow()
        {
            // The module list includes those whose tables the inserts below write to: categories,
            // material lists and effective meter types.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mohdr", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule", "PlantMaintenance.MaterialList", "CommonMasterData.Category", "PlantMaintenance.EffectiveMeterType");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Each entity gets one category in the class the header will name and one outside
                // it. For MI, MIC1 is PUMPS and MIC2 is FANS; for MO, MOC1 is REPAIR and MOC2 is
                // CLEAN.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OCTG\" (\"Code\", \"Name\", \"U_Entity\", \"U_ClassCode\") VALUES ('MIC1', 'MIC1', 'MI', 'PUMPS'), ('MIC2', 'MIC2', 'MI', 'FANS'), " +
                    "('MOC1', 'MOC1', 'MO', 'REPAIR'), ('MOC2', 'MOC2', 'MO', 'CLEAN')");
                // ML1 is of class PUMPS, the material list class set on the header below; ML2 is
                // of FANS.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMLT\" (\"Code\", \"Name\", \"U_Class\") VALUES ('ML1', 'ML1', 'PUMPS'), ('ML2', 'ML2', 'FANS')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OEMT\" (\"Code\", \"Name\") VALUES ('HOURS', 'Hours'), ('KM', 'Km')");
                // PUMP1 is given only HOURS, so KM is the seeded meter type its checklist lines
                // must refuse.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\") VALUES ('PUMP1', 1, 'HOURS')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                application.ActivateMenuItem("1282");
                var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR");
                // The class fields are written straight to the header data source, so each list is
                // checked against a known class without touching the class boxes.
                header.SetValue("U_MIClassCode", 0, "PUMPS");
                header.SetValue("U_MOClassCode", 0, "REPAIR");
                header.SetValue("U_MaterialListClass", 0, "PUMPS");

                // Run is static and non-public, so it is reached by reflection. Each call passes
                // the application, a command name and a list holding the form UID, the item and
                // the value, with column and row added for a matrix cell.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // Each entry holds the box, the header field it fills, a value of another class
                // and a value of the right class. For MICatTbx with class PUMPS, choosing MIC2
                // must leave U_MICategoryCode empty, and MIC1 must then land in it.
                foreach (var box in new[] { new[] { "MICatTbx", "U_MICategoryCode", "MIC2", "MIC1" }, new[] { "MOCatTbx", "U_MOCategoryCode", "MOC2", "MOC1" },
                    new[] { "MatLstTbx", "U_MaterialListCode", "ML2", "ML1" } })
                {
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, box[0], box[2] } });
                    // The value is trimmed because GetValue can return it padded.
                    Assert.Equal("", header.GetValue(box[1], 0).Trim());
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, box[0], box[3] } });
                    Assert.Equal(box[3], header.GetValue(box[1], 0).Trim());
                }
                // The route's material list fields are user data sources: RMLCode holds the chosen
                // list, RTempMO the route order and RMLClass its class.
                var routeLists = form.DataSources.UserDataSources;
                // No route order is set yet, so even ML1 is refused.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "RMLCodeTbx", "ML1" } });
                Assert.Equal("", routeLists.Item("RMLCode").ValueEx);
                // Once a route order and class PUMPS are set, ML2 is refused and ML1 is accepted.
                routeLists.Item("RTempMO").ValueEx = "ROUTE1";
                routeLists.Item("RMLClass").ValueEx = "PUMPS";
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "RMLCodeTbx", "ML2" } });
                Assert.Equal("", routeLists.Item("RMLCode").ValueEx);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "RMLCodeTbx", "ML1" } });
                Assert.Equal("ML1", routeLists.Item("RMLCode").ValueEx);
                // Each entry names the line data source, the data table behind the matrix and the
                // matrix item.
                foreach (var lines in new[] { new[] { "@DORBEFEN_MTR2", "Checklist", "CheckMtx" }, new[] { "@DORBEFEN_MTR10", "RouteCheck", "RouteCheck" } })
                {
                    var line = form.DataSources.DBDataSources.Item(lines[0]);
                    // The line source can start with no record, and SetValue at row 0 needs one.
                    if (line.Size == 0) line.InsertRecord(0);
                    line.SetValue("U_LineNum", 0, "1");
                    line.SetValue("U_MICode", 0, "PUMP1");
                    var table = form.DataSources.DataTables.Item(lines[1]);
                    table.Rows.Add(1);
                    table.SetValue("LineNo", 0, 1);
                    var matrix = (Gui.Matrix)form.Items.Item(lines[2]).Specific;
                    matrix.LoadFromDataSource();
                    var cell = (Gui.EditText)matrix.Columns.Item("MeterType").Cells.Item(1).Specific;
                    // Cells are addressed by matrix, column and 1-based row. KM is not among
                    // PUMP1's meter types, so the cell stays empty; HOURS is then taken.
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, lines[2], "MeterType", "1", "KM" } });
                    Assert.Equal("", cell.Value);
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, lines[2], "MeterType", "1", "HOURS" } });
                    Assert.Equal("HOURS", cell.Value);
                }
            }
            finally
            {
                // Disconnect is in finally, so the connection is closed even when an assertion
                // throws.
                company.Disconnect();
            }
        }
    }
}
