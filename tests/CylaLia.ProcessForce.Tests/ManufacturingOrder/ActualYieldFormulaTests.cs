// The manufacturing order screen's yield formula button opens the actual yield formula dialog; its OK
// works the formulas out on the order and writes the yields back onto the order's screen.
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
    /// <summary>
    /// Opens the manufacturing order form, sets a quantity, opens the yield formula dialog and
    /// checks the values its OK writes back onto the order header.
    /// </summary>
    public class ActualYieldFormulaTests
    {
        [Fact]
        public void TheDialogsOkWritesTheCalculatedYieldsOntoTheOrder()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_yield", "ManufacturingOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            // The item formula below reads this quantity: 50 / 5 gives the item yield of 10
            // checked at the end.
            header.SetValue("U_Quantity", 0, "50");
            form.Items.Item("yieFBtn").Click();
            // The order form keeps the unique ID of the dialog it opened in its ChildForm user
            // data source, which is how the dialog is found here.
            Gui.Form dialog = application.Forms.Item(form.DataSources.UserDataSources.Item("ChildForm").Value);
            Assert.Equal("DORBEFEN_ACTYFrm", dialog.TypeEx);

            dialog.DataSources.UserDataSources.Item("Formula").Value = "90*2";
            dialog.DataSources.UserDataSources.Item("IFormula").Value = "U_Quantity/5";
            // The dialog is put into update mode so that its OK button applies the formulas
            // instead of just closing the dialog.
            dialog.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            dialog.Items.Item("1").Click();

            // "90*2" works out to 180. Invariant culture makes the stored value parse with a dot
            // decimal separator whatever the machine's culture is.
            Assert.Equal(180d, double.Parse(header.GetValue("U_ActualYield", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(10d, double.Parse(header.GetValue("U_ItemYield", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("90*2", header.GetValue("U_YieldFormula", 0).Trim());
        }
    }
}
