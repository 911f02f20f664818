// The bill of materials screen (menu DORBEFEN_2) on a database of its own: typing the header's quantity and yield
// shows the total quantity (quantity * 100 / yield), and the yield change opens the update yield dialog over the screen.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsYieldChangeTests
    {
        [Fact]
        public void ChangingTheYieldShowsTheTotalQuantityAndOpensTheUpdateYieldDialog()
        {
            // Prepares the database this test runs on from its name and the BillOfMaterials and
            // ItemDetails setups; the company it returns is not kept.
            FreshDatabase.Make("sbo_test_billofmaterials_yield", "BillOfMaterials", "ItemDetails");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The application is stored in ConnectionHolder before the UI assembly is loaded and
            // its event handlers registered, the order every test in these files keeps.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is a non-public static method of SAPbouiCOM.Commands, found by reflection; each
            // call passes the application, a command name and the command's arguments as a list of
            // strings.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            // Quantity is set first and yield second, so the yield change is the last edit before
            // the checks.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "Quantity", "90" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "yield", "90" } });

            // With quantity 90 and yield 90 the total is 90 * 100 / 90 = 100; parsing with the
            // invariant culture reads the decimal point the same on any machine locale.
            Assert.Equal(100d, double.Parse(form.DataSources.UserDataSources.Item("TotalQty").Value, System.Globalization.CultureInfo.InvariantCulture));
            // Last picks the latest update yield form listed, should earlier ones still be open.
            Gui.Form dialog = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_UpdateYield");
            // Screen and dialog point at each other: ChildForm holds the dialog's UniqueID and
            // FatherUID holds the screen's; Trim removes surrounding spaces before comparing.
            Assert.Equal(dialog.UniqueID, form.DataSources.UserDataSources.Item("ChildForm").Value.Trim());
            Assert.Equal(form.UniqueID, dialog.DataSources.UserDataSources.Item("FatherUID").Value.Trim());
            // Closes the dialog the yield change opened.
            dialog.Close();
        }
    }
}
