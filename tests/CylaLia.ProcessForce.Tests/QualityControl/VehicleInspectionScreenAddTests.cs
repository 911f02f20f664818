/*
 * Tests the vehicle inspection screen on a fresh database in each test: an add with only the
 * trailer plate typed, a find by goods receipt, and New Activity from the context menu of a found
 * inspection. The first test wires the UI itself and counts the saved rows with Npgsql; the other
 * two act through ClientUser. Each test stores its Company in a field that Dispose disconnects,
 * and xUnit calls Dispose after each test on that test's own instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The vehicle inspection screen (menu DORBEFEN_VIC, form DORBEFEN_VehInsp) on a database of its own with
    /// 001's vehicle inspection object (DORBEFEN_VehInsp over @DORBEFEN_OCVI), opened behind the licence check:
    /// in add mode, the trailer licence plate typed and OK pressed, the inspection is saved; a goods receipt
    /// picked in find mode is searched for; New Activity on a found inspection opens the activity.
    /// </summary>
    public class VehicleInspectionScreenAddTests : IDisposable
    {
        /// <summary>
        /// Names only the first test's database; the other tests do not read through it.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_vehinsp";
        /// <summary>
        /// Each test sets this field; it stays null if FreshDatabase.Make fails, which is why
        /// Dispose uses the null-conditional call.
        /// </summary>
        Company company;

        public void Dispose()
        {
            company?.Disconnect();
        }

        [Fact]
        public void AnInspectionTypedInAddModeIsSaved()
        {
            company = FreshDatabase.Make("sbo_test_qc_vehinsp", "VehicleInspection");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_VIC").LoadForm();
            application.ActivateMenuItem("1282");
            // Confirms that menu 1282 left the form in add mode before anything is typed.
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "TrLicPlTbx", "TR-4711" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // PostgreSQL returns COUNT(*) as a bigint, so it is converted to long for the
                // comparison with 1L.
                using (var count = new NpgsqlCommand(@"SELECT COUNT(*) FROM ""@DORBEFEN_OCVI"" WHERE ""U_TrLicPl"" = 'TR-4711'", db))
                    Assert.Equal(1L, Convert.ToInt64(count.ExecuteScalar()));
            }
        }

        [Fact]
        public void AGoodsReceiptPickedInFindModeFindsItsInspection()
        {
            company = FreshDatabase.Make("sbo_test_qc_vehinsp_find", "VehicleInspection");
            // Seeds a goods receipt with DocEntry 7 so that the choose on GRecTbx below can pick
            // it.
            ClientUser.Rows(company, "INSERT INTO \"OPDN\" (\"DocEntry\", \"DocNum\", \"DocDate\", \"CardCode\") VALUES (7, 7, '2026-03-02', 'V1')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_VIC");
            user.Do("set", form, "TrLicPlTbx", "TR-4711");
            // The inspection is first added with the plate and goods receipt 7.
            user.Do("choose", form, "GRecTbx", "7");
            user.Do("press", form, "1");

            user.Do("menu", "1281");
            // Choosing in find mode fills the box without leaving find mode, as the next assertion
            // checks.
            user.Do("choose", form, "GRecTbx", "7");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, user.Application.Forms.Item(form).Mode);
            // Pressing item 1 then searches by the goods receipt and loads the inspection.
            user.Do("press", form, "1");

            Gui.Form found = user.Application.Forms.Item(form);
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, found.Mode);
            Assert.Equal("TR-4711", ((Gui.EditText)found.Items.Item("TrLicPlTbx").Specific).Value);
        }

        [Fact]
        public void NewActivityOpensForAnInspectionWhoseNumberNoGoodsReceiptHas()
        {
            // MakeWithUserFields also prepares user fields on OCLG, in addition to the vehicle
            // inspection object.
            company = FreshDatabase.MakeWithUserFields("sbo_test_qc_vehinsp_activity", new[] { "OCLG" }, "VehicleInspection");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_VIC");
            user.Do("set", form, "TrLicPlTbx", "TR-4711");
            // The inspection is added without a goods receipt, then found again by its plate.
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "TrLicPlTbx", "TR-4711");
            user.Do("press", form, "1");

            // The right-click on the found inspection offers DORBEFEN_NewActivity, which is then
            // clicked.
            user.Do("rclick", form, "TrLicPlTbx");
            user.Do("menu", "DORBEFEN_NewActivity");

            // The activity that opens is looked up as form 651.
            Gui.Form activity = user.Form("651");
            Assert.NotNull(activity);
            // For the only inspection in the fresh database, the activity's tbxDspBoat box is
            // expected to show "1".
            Assert.Equal("1", ((Gui.EditText)activity.Items.Item("tbxDspBoat").Specific).Value);
        }
    }
}
