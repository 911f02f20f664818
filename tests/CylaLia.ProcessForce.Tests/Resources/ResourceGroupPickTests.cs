// The resource screen (menu DORBEFEN_12, form DORBEFEN_Resource): the group picked from the group name
// box's list (CFL_RSC_GRP) becomes the resource's group, and the box shows the group's name.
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
    public class ResourceGroupPickTests
    {
        [Fact]
        public void TheGroupPickedFromTheListBecomesTheResourcesGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_s20s20res_grp", "Resources");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_ORGR\" (\"Code\", \"Name\", \"U_RscGrpCode\", \"U_RscGrpName\") VALUES ('7', '7', 'SAWS', 'Saw machines')");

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
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "grpNamBox", "7" } });

                Assert.Equal("Saw machines", ((Gui.EditText)form.Items.Item("grpNamBox").Specific).Value.Trim());
                Assert.Equal("SAWS", form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").GetValue("U_RscGrpCode", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
