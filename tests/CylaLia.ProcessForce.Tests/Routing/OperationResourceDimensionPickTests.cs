// The operation screen's resource lines (menu DORBEFEN_14): a distribution rule picked in a dimension
// column's list (CFL_Dim1..5) becomes that dimension's rule of the line.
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

namespace CylaLia.ProcessForce.Tests.Routing
{
    public class OperationResourceDimensionPickTests
    {
        [Fact]
        public void TheRulePickedInADimensionColumnBecomesTheLinesRule()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprdim", "Operations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // LINE3 is put in dimension 3, the same number as the Dim3 column used below.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('LINE3', 'Line 3', 3, 'Y')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_14").LoadForm();
            try
            {
                Gui.DBDataSource resources = form.DataSources.DBDataSources.Item("@DORBEFEN_OPR2");
                // Clear plus InsertRecord(0) leaves one line with resource DRILL, loaded into the
                // matrix so the column has a row to pick in.
                resources.Clear();
                resources.InsertRecord(0);
                resources.SetValue("U_RscCode", 0, "DRILL");
                ((Gui.Matrix)form.Items.Item("Resources").Specific).LoadFromDataSource();
                // Chooses LINE3 in column Dim3 of matrix row 1, which is data source row 0.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Resources", "Dim3", "1", "LINE3" } });

                // The Dim3 pick writes U_OcrCode3, the third dimension's field, not U_OcrCode.
                Assert.Equal("LINE3", resources.GetValue("U_OcrCode3", 0).Trim());
                // The pick must leave the rest of the line, such as its resource, as it was.
                Assert.Equal("DRILL", resources.GetValue("U_RscCode", 0).Trim());
            }
            finally
            {
                // Closing and disconnecting run whether or not an assert throws.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
