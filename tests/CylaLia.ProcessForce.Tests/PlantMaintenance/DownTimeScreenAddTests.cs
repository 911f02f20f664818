/*
 * Drives the down time screen through the client API against a database made for each test. The
 * first test adds down times by typing a resource code and pressing button 1, checks the status
 * bar and the saved header rows, then finds the first one again by its document number in find
 * mode. The second test adds a numbering series that is the current user's default and checks that
 * a new down time's number is the next number of whichever series its header holds.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The down time screen (menu DORBEFEN_DownTime) on a database of its own with 001's down time
    /// object: a down time added there is saved and its add ends without an error; Find brings it back by its number.
    /// </summary>
    public class DownTimeScreenAddTests
    {
        [Fact]
        public void ADownTimeAddedOnItsScreenEndsWithoutAnError()
        {
            var company = FreshDatabase.Make("sbo_test_pm_downtime_add", "DownTime", "DownTimeReason");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The same setup comes before every screen test here: the client application is shared
            // through ConnectionHolder, the UI assembly is loaded and the event registrations run,
            // all before the form is dispatched, so the screen's handlers are in place when it
            // opens.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Every status bar message is kept as its type followed by its text, so the exact-list
            // assert below fails on any extra warning or error, not only on a missing success
            // message.
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DownTime").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "MILL";
            form.Items.Item("1").Click();

            Assert.Equal(new[] { "smt_Success Operation completed successfully" }, messages);
            var saved = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            saved.DoQuery("SELECT \"U_RscCode\" FROM \"@DORBEFEN_ODTM\"");
            // Exactly one header row is expected after one add.
            Assert.Equal(1, saved.RecordCount);
            Assert.Equal("MILL", saved.Fields.Item("U_RscCode").Value);

            // A second one, then the first found by the document number typed into its box.
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "SAW";
            form.Items.Item("1").Click();
            // Menu 1281 puts a form into find mode, as the reason screen's test asserts. The first
            // down time is expected to carry document number 1, so typing 1 and pressing button 1
            // loads it back and shows MILL, not the later SAW.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = "1";
            form.Items.Item("1").Click();
            Assert.Equal("MILL", ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value);
        }

        [Fact]
        public void ANewDownTimeShowsTheSeriesItsNumberComesFrom()
        {
            var company = FreshDatabase.Make("sbo_test_pm_downtime_series", "DownTime", "DownTimeReason");
            // The user's own default series of down times is another one than the object's.
            var rows = new CylaLia.Core.DI.Database.CTRecordset(string.Empty);
            // Series 900 starts at number 500 and is made the current user's default for this
            // object through NNM2, so the header may hold a series other than the object's own
            // one.
            rows.DoQuery("INSERT INTO \"NNM1\" (\"Series\", \"SeriesName\", \"ObjectCode\", \"NextNumber\") VALUES (900, 'Second', 'DORBEFEN_DownTime', 500)");
            rows.DoQuery("INSERT INTO \"NNM2\" (\"ObjectCode\", \"UserSign\", \"Series\") VALUES ('DORBEFEN_DownTime', @p0, 900)", company.UserSignature);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DownTime").LoadForm();

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
            // Whichever series the header holds, its NNM1 row must exist and the shown DocNum must
            // equal that row's NextNumber. If the header holds series 900, the expected number is
            // 500. Both values are trimmed before they are compared.
            rows.DoQuery("SELECT \"NextNumber\" FROM \"NNM1\" WHERE \"Series\" = @p0", int.Parse(header.GetValue("Series", 0).Trim()));
            Assert.Equal(1, rows.RecordCount);
            Assert.Equal(header.GetValue("DocNum", 0).Trim(), rows.Fields.Item("NextNumber").Value.ToString());
        }
    }
}
