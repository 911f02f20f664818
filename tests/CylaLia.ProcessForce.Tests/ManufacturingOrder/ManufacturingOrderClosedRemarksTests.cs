// The manufacturing order screen (menu DORBEFEN_6): the remarks of a closed order, edited in the details
// screen its remarks box opens, go back into the order when the details screen's OK is pressed; the order is
// then in update mode and, being closed, keeps its fields, combo boxes and lines locked (only the remarks stay
// editable).
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class ManufacturingOrderClosedRemarksTests
    {
        [Fact]
        public void TheDetailsScreensOkWritesTheRemarksBackAndAClosedOrderStaysLocked()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_remok", "ManufacturingOrder");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Quantity"", ""U_Status"", ""U_Remarks"") VALUES (1, 1, 'MO-CLOSED', 5, 'CL', 'Check the seals')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                .GetMethod("Press", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { form, form.Items.Item("remBox"), Gui.BoCellClickType.ct_Double });
            Gui.Form details = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_Details");
            details.DataSources.UserDataSources.Item("RemUDS").Value = "Seals replaced";
            details.Items.Item("1").Click();

            try
            {
                Assert.Equal("Seals replaced", ((Gui.EditText)form.Items.Item("remBox").Specific).Value);
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                Assert.False(form.Items.Item("Series").Enabled);
                Assert.False(form.Items.Item("Items").Enabled);
                Assert.True(form.Items.Item("remBox").Enabled);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
