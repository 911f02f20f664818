// The complaint screen: the customer picked in the business partner box's list becomes the
// complaint's business partner; the partner's and the item's names show beside their codes after
// the picks, and again when the saved complaint is found (the add empties them).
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// One xUnit test: picking partner C001 and item ITEM1 must fill the name boxes, an add must
    /// empty them, and finding the saved complaint must show the names again.
    /// </summary>
    public class ComplaintBusinessPartnerTests
    {
        [Fact]
        public void TheChosenPartnerAndItemShowTheirNamesAfterThePickAndAfterFind()
        {
            // The try/finally disconnects the DI company even when an assert fails.
            Company company = FreshDatabase.Make("sbo_test_qc_cplbp", "QualityControl.Complaint");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // All partners are deleted first, so C001 'Acme' is the only partner the pick can
                // match.
                rs.DoQuery("DELETE FROM \"OCRD\"");
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('C001', 'Acme', 'C')");
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('ITEM1', 'Apple juice')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                Gui.DBDataSource complaint = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                // The complaint type is set on row 0 before any pick, so both choices are made on
                // a complaint that already has a type.
                complaint.SetValue("U_ComplaintType", 0, "C");

                // The static non-public Commands.Run method, reached by reflection, replays the
                // user's "choose" on a box with the value to pick.
                var choose = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                choose.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "BpCodTbx", "C001" } });
                choose.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItmCodTbx", "ITEM1" } });
                Assert.Equal("C001", complaint.GetValue("U_BpCode", 0).Trim());
                // Reads what an edit box currently shows rather than the data source, since the
                // names are checked on screen.
                string Shown(string box) => ((Gui.EditText)form.Items.Item(box).Specific).Value;
                Assert.Equal("Acme Apple juice", Shown("BpNamTbx") + " " + Shown("ItmNamTbx"));

                form.Items.Item("1").Click(); // add: the names are emptied for the next complaint
                // Both names are empty after the add, so the joined string is just the separating
                // space.
                Assert.Equal(" ", Shown("BpNamTbx") + " " + Shown("ItmNamTbx"));
                application.ActivateMenuItem("1281");
                // The find asks for document number 1, so the test expects the single complaint it
                // added to carry that number.
                complaint.SetValue("DocNum", 0, "1");
                form.Items.Item("1").Click();
                Assert.Equal("Acme Apple juice", Shown("BpNamTbx") + " " + Shown("ItmNamTbx"));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
