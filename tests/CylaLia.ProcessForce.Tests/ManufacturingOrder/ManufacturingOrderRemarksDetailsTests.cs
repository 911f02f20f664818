// The manufacturing order screen (menu DORBEFEN_6): a double click on the order's remarks box opens the
// details screen with the remarks in it, for editing at full size.
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class ManufacturingOrderRemarksDetailsTests
    {
        /// <summary>
        /// Sets the remarks box's text, replays a double click on it, and expects the details
        /// screen to hold that text in its RemUDS data source.
        /// </summary>
        [Fact]
        public void ADoubleClickOnTheRemarksOpensThemInTheDetailsScreen()
        {
            // The returned company is not kept; this UI test needs only the database.
            FreshDatabase.Make("sbo_test_manufacturingorder_morrem", "ManufacturingOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            ((Gui.EditText)form.Items.Item("remBox").Specific).Value = "Check the seals";
            // UserActions.Press is non-public and is called through reflection, with ct_Double
            // making it a double click.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                .GetMethod("Press", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { form, form.Items.Item("remBox"), Gui.BoCellClickType.ct_Double });

            // The details form is taken as the last form of its type in the Forms collection.
            Gui.Form details = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_Details");
            Assert.Equal("Check the seals", details.DataSources.UserDataSources.Item("RemUDS").Value);
            // Only the details form is closed; the order form stays open.
            details.Close();
        }
    }
}
