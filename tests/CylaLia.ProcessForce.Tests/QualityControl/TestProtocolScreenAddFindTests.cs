// The test protocol screen (menu DORBEFEN_51) on a database of its own with 001's protocol object: a
// protocol added there with a test property line is stored with its line (through its data handler, which
// gives it its Code) and found again by its code. A double click on the attachments' header of a found
// protocol, where no attachment line is, leaves the screen without an error.
using System.Collections.Generic;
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
    /// <summary>
    /// The first test works on the loaded form directly. The second uses ClientUser on a protocol
    /// inserted by SQL.
    /// </summary>
    public class TestProtocolScreenAddFindTests
    {
        [Fact]
        public void AProtocolAddedWithAPropertyLineIsSavedAndFoundAgain()
        {
            // The database is given the Configuration, BillOfMaterials and Operations objects
            // along with the protocol, and the screen is then loaded against it.
            FreshDatabase.Make("sbo_test_qualitycontrol_tpadd", "QualityControl.TestProtocol", "Configuration", "BillOfMaterials", "Operations");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            // Every status bar message is recorded as "<type> <text>", so a check on the
            // "smt_Error" prefix finds any error message.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_51").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("tprCodTbx").Specific).Value = "TP-VIS";
            Gui.DBDataSource properties = form.DataSources.DBDataSources.Item("@DORBEFEN_TCL2");
            // One property line is made so the protocol is added with a line.
            if (properties.Size == 0)
                properties.InsertRecord(0);
            properties.SetValue("U_PrpCode", 0, "COLOUR");
            ((Gui.Matrix)form.Items.Item("tprPrpMtx").Specific).LoadFromDataSource();
            // Item "1" is pressed while the form is in ADD mode, which adds the protocol.
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_tpadd"))
            {
                db.Open();
                // The join on Code holds only if the line was stored with the Code that its header
                // was given.
                using (var read = new NpgsqlCommand(@"SELECT concat(H.""U_TestPrclCode"", ' / ', L.""U_PrpCode"") FROM ""@DORBEFEN_OTCL"" H JOIN ""@DORBEFEN_TCL2"" L ON L.""Code"" = H.""Code""", db))
                    Assert.Equal("TP-VIS / COLOUR", read.ExecuteScalar());
            }

            // The messages list is never cleared, so the check after the find covers both the add
            // and the find.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("tprCodTbx").Specific).Value = "TP-VIS";
            form.Items.Item("1").Click();
            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            // The form is in fm_OK_MODE after the press, meaning the find loaded a record.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            // The line is read from the form's own data source, so it shows what the screen
            // loaded.
            Assert.Equal("COLOUR", form.DataSources.DBDataSources.Item("@DORBEFEN_TCL2").GetValue("U_PrpCode", 0).Trim());
        }

        [Fact]
        public void ADoubleClickOnTheAttachmentsHeaderOfAFoundProtocolShowsNoError()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_qualitycontrol_tpatt", "QualityControl.TestProtocol", "Configuration", "BillOfMaterials", "Operations");
            try
            {
                // Two statements in one call: the header PRC1 with Code 1, and one attachment line
                // a.txt under that Code.
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"") VALUES ('1', '1', 'PRC1');
                    INSERT INTO ""@DORBEFEN_TCL5"" (""Code"", ""LineId"", ""U_FullPath"", ""U_FileName"") VALUES ('1', 1, '/tmp/a.txt', 'a.txt')");
                var user = new ClientUser();
                var messages = new List<string>();
                user.Application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
                string form = user.Open("DORBEFEN_51");
                user.Do("menu", "1281", form);
                user.Do("set", form, "tprCodTbx", "PRC1");
                user.Do("press", form, "1");
                // Row "0" is the attachments matrix's header, not one of its lines.
                user.Do("dclick", form, "tprAttMtx", "fpathCol", "0");

                // Any error message raised after the double click, or during the find before it,
                // fails the test.
                Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            }
            finally
            {
                // Disconnects on every outcome.
                company.Disconnect();
            }
        }
    }
}
