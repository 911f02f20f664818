// The resource costing screen (menu DORBEFEN_CRCT, form DORBEFEN_RscCost), opened behind the licence
// check: a costing of a resource and cost category added on it is saved under a new code with its four
// cost lines; picked in its record search (the data selector), it is shown again with the resource's name,
// and as cost category "000" its cost lines are locked while the setting that allows changing them is off.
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

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class ResourceCostingScreenTests
    {
        [Fact]
        public void AddedCostingIsFoundAgainAndItsCategory000LinesAreLocked()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_cost11", "Costing.ResourceCosting", "Costing.CostCategory", "Resources", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\") VALUES ('7', '7', 'OVEN', 'Oven')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CRCT").LoadForm();
                Assert.Equal("DORBEFEN_RscCost", form.TypeEx);
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
                Run(application, "set", form.UniqueID, "RscCodTbx", "OVEN");
                Run(application, "set", form.UniqueID, "CstCatTbx", "000");
                Run(application, "press", form.UniqueID, "1");

                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_ORCT\" WHERE \"U_RscCode\" = 'OVEN' AND \"U_CostCategoryCode\" = '000'");
                Assert.Equal(1, rs.RecordCount);
                string code = rs.Fields.Item("Code").Value.ToString();

                // In find mode the resource box's list opens the costings in the data selector.
                form.Mode = Gui.BoFormMode.fm_FIND_MODE;
                Run(application, "choose", form.UniqueID, "RscCodTbx", "OVEN");
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal(code, selector.DataSources.DataTables.Item("dataTable").GetValue("Code", 0));
                Run(application, "press", selector.UniqueID, "grid", "0");
                Run(application, "press", selector.UniqueID, "selectBtn");

                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("OVEN", ((Gui.EditText)form.Items.Item("RscCodTbx").Specific).Value);
                Assert.Equal("000", ((Gui.EditText)form.Items.Item("CstCatTbx").Specific).Value);
                Assert.Equal("Oven", ((Gui.EditText)form.Items.Item("RscNamTbx").Specific).Value);
                var matrix = (Gui.Matrix)form.Items.Item("RctCstMtx").Specific;
                Assert.Equal(4, matrix.RowCount);
                Assert.False(matrix.CommonSetting.GetCellEditable(1, 3));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void CostCategoryPickedInFindModeKeepsFindModeAndFindsTheCosting()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_rsccat", "Costing.ResourceCosting", "Costing.CostCategory", "Resources", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\") VALUES ('7', '7', 'OVEN', 'Oven')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OCCT\" (\"Code\", \"Name\", \"U_CostCode\") VALUES ('2', '2', 'MAT')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CRCT").LoadForm();
                Run(application, "set", form.UniqueID, "RscCodTbx", "OVEN");
                Run(application, "set", form.UniqueID, "CstCatTbx", "MAT");
                Run(application, "press", form.UniqueID, "1");

                // In find mode the cost category picked from its list is a search value: the form stays
                // in find mode and Find brings the costing of that category.
                form.Mode = Gui.BoFormMode.fm_FIND_MODE;
                Run(application, "choose", form.UniqueID, "CstCatTbx", "2");
                Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
                Run(application, "press", form.UniqueID, "1");

                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("OVEN", ((Gui.EditText)form.Items.Item("RscCodTbx").Specific).Value);
                Assert.Equal("MAT", ((Gui.EditText)form.Items.Item("CstCatTbx").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }
    }
}
