/*
 * A single xUnit test opens the trade screen and fills it through its edit boxes and rate matrix.
 * Under menu 1282 it presses item 1 with code ELEC, then presses it again under menu 1281 with
 * only the code typed. The description and the hourly rate are then read back from the form's data
 * sources, and no error may have reached the status bar.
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
    /// The trade screen (menu DORBEFEN_Trade) on a database of its own with the trade object: a trade
    /// with a rate line added there through its data handler is found again by its code.
    /// </summary>
    public class TradeAddFindTests
    {
        [Fact]
        public void ATradeAddedOnItsScreenIsFoundAgainWithItsRate()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_trade", "PlantMaintenance.Trade");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Trade").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "ELEC";
            ((Gui.EditText)form.Items.Item("DescTbx").Specific).Value = "Electrician";
            // The rate matrix shares its uid with the line table @DORBEFEN_TRD1. Its rows are
            // numbered from 1, so Cells.Item(1) is the row AddRow just made.
            var rates = (Gui.Matrix)form.Items.Item("DORBEFEN_TRD1").Specific;
            rates.AddRow();
            ((Gui.EditText)rates.Columns.Item("HourlyRate").Cells.Item(1).Specific).Value = "42.5";
            form.Items.Item("1").Click();
            // Every box except the code is left as the first press left it. The asserts below
            // therefore depend on what this second press loads for ELEC.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "ELEC";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            // After the lookup the form must be in OK mode, and no status bar message may be of an
            // error type.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Electrician", form.DataSources.DBDataSources.Item("@DORBEFEN_OTRD").GetValue("U_Description", 0).Trim());
            // The rate is parsed with the invariant culture, so "42.5" reads as 42.5 whatever the
            // machine's number format.
            Assert.Equal(42.5, double.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_TRD1").GetValue("U_HourlyRate", 0), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
