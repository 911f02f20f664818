// The resource screen (menu DORBEFEN_12): the warning field's list shows, in the data selector, the fields of
// the warning's source (here the dynamic scheduling times); the field picked there becomes the warning field
// and gives its SQL variable.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    public class ResourceWarningFieldPickTests
    {
        [Fact]
        public void TheFieldPickedInTheWarningFieldsListBecomesTheWarningField()
        {
            FreshDatabase.Make("sbo_test_resources_rscwrn", "Resources");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC");
            header.SetValue("U_WarningTable", 0, "Dyn");
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "WrnFldTbx", "x" } });

            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Assert.Equal("#OprStart", selector.DataSources.DataTables.Item("dataTable").GetValue("FieldId", 0));
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
            // The pick goes back to the resource screen's handler when the selector closes.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Assert.Equal("#OprStart", header.GetValue("U_WarningField", 0).Trim());
            Assert.Equal("@Dyn.#OprStart", header.GetValue("U_WarningSqlVariable", 0).Trim());
        }
    }
}
