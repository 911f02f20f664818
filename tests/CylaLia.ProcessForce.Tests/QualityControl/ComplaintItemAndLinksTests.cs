// The complaint screen: an item chosen in the item code's list becomes the complaint's item and clears
// the source document number chosen for the old item; the originator's link arrow opens the employee
// screen of the originator, the QC test's link arrow asks for the QC test screen (menu DORBEFEN_OQCT,
// refused by the stand-in licence server after it is asked), and clearing the quality test box empties
// the complaint's QC test and locks its box.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class ComplaintItemAndLinksTests
    {
        [Fact]
        public void AChosenItemTheLinksAndTheQualityTestBoxDoTheirJobs()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_cpllnk", "QualityControl.Complaint");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('CP-1')");
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_OQCT\" FatherUID=\"4352\" String=\"QC Test\"/></action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                var asked = new List<string>();
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    bubble = true;
                    if (menu.BeforeAction)
                        asked.Add(menu.MenuUID);
                };

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                Gui.DBDataSource complaint = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                complaint.SetValue("U_Originator", 0, "7");
                complaint.SetValue("U_QualityTest", 0, "Y");
                complaint.SetValue("U_QcTest", 0, "12");
                form.DataSources.UserDataSources.Item("DocNumDs").Value = "5";

                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItmCodTbx", "CP-1" } });
                Assert.Equal("CP-1", complaint.GetValue("U_ItemCode", 0).Trim());
                Assert.Equal("", form.DataSources.UserDataSources.Item("DocNumDs").Value);

                form.Items.Item("OrgLnk").Click();
                Assert.Equal("60100", application.Forms.ActiveForm.TypeEx);

                form.Items.Item("QcTestLnk").Click();
                Assert.Equal(new[] { "DORBEFEN_OQCT" }, asked);

                form.Items.Item("QltTstCbx").Click();
                Assert.Equal("N", complaint.GetValue("U_QualityTest", 0).Trim());
                Assert.Equal("", complaint.GetValue("U_QcTest", 0).Trim());
                Assert.False(form.Items.Item("QcTestTbx").Enabled);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
