// The complaint screen (menu DORBEFEN_CPL): two complaints added one after the other each get their own
// complaint number (U_ComplaintNo, unique) and document number, and both are saved; a found complaint
// shows its number in the complaint number box.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class ComplaintNumberTests
    {
        [Fact]
        public void TwoComplaintsAddedInARowGetTheirOwnNumbers()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_cpl", "QualityControl.Complaint");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
            form.Items.Item("1").Click(); // add; the client leaves the form in add mode for the next one
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_cpl"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT string_agg(concat(""DocNum"", '/', ""U_ComplaintNo""), ' ' ORDER BY ""DocEntry"") FROM ""@DORBEFEN_OCPL""", db))
                    Assert.Equal("1/1 2/2", read.ExecuteScalar());
            }
            application.ActivateMenuItem("1281"); // find the second: its number shows in the complaint number box
            form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL").SetValue("DocNum", 0, "2");
            form.Items.Item("1").Click();
            Assert.Equal("2", ((Gui.EditText)form.Items.Item("CplNoTbx").Specific).Value.Trim());
            form.Close();
        }
    }
}
