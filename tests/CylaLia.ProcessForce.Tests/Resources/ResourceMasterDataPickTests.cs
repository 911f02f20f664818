// The resource screen's item and dimension boxes with their lists (CFL_ItemCode, CFL_Dim1..5): the item
// picked becomes the resource's item, a distribution rule picked in the second dimension its U_OcrCode2.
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

namespace CylaLia.ProcessForce.Tests.Resources
{
    public class ResourceMasterDataPickTests
    {
        [Fact]
        public void ThePickedItemAndDistributionRuleBecomeTheResources()
        {
            Company company = FreshDatabase.Make("sbo_test_s27_s27items_rscpick", "Resources");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('SAW-1', 'Saw blade')");
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\") VALUES ('PLANT2', 'Plant 2', 2)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItmCodTbx", "SAW-1" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Dim2Tbx", "PLANT2" } });

                Gui.DBDataSource resource = form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC");
                Assert.Equal("SAW-1", resource.GetValue("U_ItemCode", 0).Trim());
                Assert.Equal("PLANT2", resource.GetValue("U_OcrCode2", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
