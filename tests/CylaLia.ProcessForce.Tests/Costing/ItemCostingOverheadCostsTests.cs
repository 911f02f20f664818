// The overhead costs screen (form DORBEFEN_ITCOverCst) opened from the item costing screen (menu DORBEFEN_CITC,
// behind the licence check): a right click on a line's fixed overhead cell of a costing of another cost category
// than "000", with multistructure overheads switched on, offers "overhead costs"; the screen lists the fixed
// overhead types, and its OK writes the entered values as overhead lines and their sum as the line's fixed overhead.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// Both tests follow the same path: load a costing into its screen in OK mode, reach the
    /// overhead screen through a right click on a line's overhead cell, enter values there and
    /// press OK, check the line's overhead field, save the costing and read the stored overhead
    /// lines back with SQL.
    /// </summary>
    public class ItemCostingOverheadCostsTests
    {
        [Fact]
        public void EnteredFixedOverheadsBecomeOverheadLinesAndTheirSum()
        {
            // Includes OverheadTypes so the @DORBEFEN_OOHT table exists for the seed.
            Company company = FreshDatabase.Make("sbo_test_costing_itc2", "Costing.ItemCosting", "Costing.OverheadTypes", "Configuration", "BillOfMaterials");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Two fixed (F) overhead types and one variable (V). The costing has category 001,
                // not 000, and multistructure overheads are switched on in the configuration.
                rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OOHT"" (""Code"", ""Name"", ""U_Type"") VALUES ('EN', 'Energy', 'F'), ('RE', 'Rent', 'F'), ('ST', 'Staff', 'V');
                    UPDATE ""@DORBEFEN_CONFIG"" SET ""U_UseMultiFixVarCost"" = 'Y';
                    INSERT INTO ""@DORBEFEN_OITC"" (""Code"", ""Name"", ""U_ItemCode"", ""U_CostCategoryCode"") VALUES ('C1', 'C1', 'BUY1', '001');
                    INSERT INTO ""@DORBEFEN_ITC1"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_Type"") VALUES ('C1', 1, 'Y', '01', 'ML')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CITC").LoadForm();
                var costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                Assert.True(costing.GetByKey("C1") == 0, costing.ErrorDescription);
                costing.LoadToForm(form);
                form.Mode = Gui.BoFormMode.fm_OK_MODE;

                // Runs the menu only in the before phase on this form, and only when the right
                // click has added the menu entry. If it never appears, no overhead form opens and
                // the TypeEx assertion fails. bubble stays true so the right click still reaches
                // the other handlers.
                Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID && application.Menus.Exists("MultistructureOverheadCosts"))
                        run.Invoke(null, new object[] { application, "menu", new List<string> { "MultistructureOverheadCosts", form.UniqueID } });
                };
                application.RightClickEvent += pick;
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "CstDtsMtx", "fixOhCol", "1" } });
                // Unsubscribed so that later right clicks in the process do not open the menu
                // again.
                application.RightClickEvent -= pick;

                Gui.Form overheads = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_ITCOverCst", overheads.TypeEx);
                Gui.DataTable data = overheads.DataSources.DataTables.Item("Data");
                // Two rows, EN and RE: only the F types are listed for a fixed overhead cell, so
                // ST is left out.
                Assert.Equal(2, data.Rows.Count);
                // Rows are numbered from 1: 2.5 goes to EN and 4 to RE, then button "1" confirms.
                run.Invoke(null, new object[] { application, "cell", new List<string> { overheads.UniqueID, "DataMtx", "Value", "1", "2.5" } });
                run.Invoke(null, new object[] { application, "cell", new List<string> { overheads.UniqueID, "DataMtx", "Value", "2", "4" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { overheads.UniqueID, "1" } });

                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                // 2.5 + 4 = 6.5. The field reads back with a decimal point, hence the invariant
                // culture.
                Assert.Equal(6.5, double.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_ITC1").GetValue("U_FixOH", 0), System.Globalization.CultureInfo.InvariantCulture));
                // The overhead lines are checked in the database, so the costing itself is saved
                // first.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                // Ordered by LineId so the lines come out in the overhead screen's row order.
                // numeric(6,1) prints the 4 as "4.0".
                rs.DoQuery(@"SELECT string_agg(concat_ws(' ', ""U_OverheadTypeCode"", ""U_OverheadType"", ""U_OverheadSubtype"", ""U_Value""::numeric(6,1)), ', ' ORDER BY ""LineId"") AS l FROM ""@DORBEFEN_ITC6"" WHERE ""Code"" = 'C1'");
                Assert.Equal("EN F F 2.5, RE F F 4.0", rs.Fields.Item("l").Value.ToString());
            }
            finally
            {
                company.Disconnect();
            }
        }

        // The same from the resource costing screen (menu DORBEFEN_CRCT): the variable overhead of a run time line.
        [Fact]
        public void EnteredResourceOverheadsBecomeOverheadLinesOfTheLinesTimeAndTheirSum()
        {
            // Uses the Resources module instead of BillOfMaterials, because this costing belongs
            // to a resource.
            Company company = FreshDatabase.Make("sbo_test_costing_ovr_rct", "Costing.ResourceCosting", "Costing.OverheadTypes", "Configuration", "Resources");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Here only ST is variable (V), and the single line has cost type RT.
                rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OOHT"" (""Code"", ""Name"", ""U_Type"") VALUES ('EN', 'Energy', 'F'), ('ST', 'Staff', 'V');
                    UPDATE ""@DORBEFEN_CONFIG"" SET ""U_UseMultiFixVarCost"" = 'Y';
                    INSERT INTO ""@DORBEFEN_ORCT"" (""Code"", ""Name"", ""U_RscCode"", ""U_CostCategoryCode"") VALUES ('R1', 'R1', 'OVEN', '001');
                    INSERT INTO ""@DORBEFEN_RCT1"" (""Code"", ""LineId"", ""U_CostType"") VALUES ('R1', 1, 'RT')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CRCT").LoadForm();
                // CreateDocument is not cast to a costing interface here, so LoadToForm is reached
                // through UIUDOBean. The "as" cast yields null if the object is not one.
                var costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCosting);
                Assert.True(costing.GetByKey("R1") == 0, costing.ErrorDescription);
                (costing as UIUDOBean).LoadToForm(form);
                form.Mode = Gui.BoFormMode.fm_OK_MODE;

                Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID && application.Menus.Exists("MultistructureOverheadCosts"))
                        run.Invoke(null, new object[] { application, "menu", new List<string> { "MultistructureOverheadCosts", form.UniqueID } });
                };
                application.RightClickEvent += pick;
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "RctCstMtx", "varOhCol", "1" } });
                application.RightClickEvent -= pick;

                Gui.Form overheads = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_RCTOverCst", overheads.TypeEx);
                // Only ST, the one V type, is offered for the variable overhead cell.
                Assert.Equal(1, overheads.DataSources.DataTables.Item("Data").Rows.Count);
                run.Invoke(null, new object[] { application, "cell", new List<string> { overheads.UniqueID, "DataMtx", "Value", "1", "3" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { overheads.UniqueID, "1" } });

                // A single value of 3 makes the line's variable overhead 3.
                Assert.Equal(3, double.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_RCT1").GetValue("U_VarOH", 0), System.Globalization.CultureInfo.InvariantCulture));
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                rs.DoQuery(@"SELECT concat_ws(' ', ""U_ResourceTimeType"", ""U_OverheadTypeCode"", ""U_OverheadType"", ""U_Value""::numeric(6,1)) AS l FROM ""@DORBEFEN_RCT2"" WHERE ""Code"" = 'R1'");
                // Only one row is expected. Its time type RUN sits beside type code ST and type V.
                Assert.Equal("RUN ST V 3.0", rs.Fields.Item("l").Value.ToString());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
