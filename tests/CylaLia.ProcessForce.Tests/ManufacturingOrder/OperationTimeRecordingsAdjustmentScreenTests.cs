// The operation time adjustment adjustment screen (menu DORBEFEN_87, form type DORBEFEN_OperTRecAdj, its form XML)
// on a database of its own with 001's adjustment object: it opens in add mode with the default series
// and its first number; an adjustment saved before is found by its number, its line shown; back in add
// mode the next number is proposed.
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsAdjustmentScreenTests
    {
        [Fact]
        public void AnAdjustmentIsFoundByItsNumberAndAddModeProposesTheNextNumber()
        {
            // The database holds only the adjustment object's tables, so the form has no earlier
            // document and its first number is 1.
            FreshDatabase.Make("sbo_test_mo_otradj_screen", "OperationTimeRecordingsAdjustment");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // Loads the UI assembly into the process before the two registration calls that follow
            // it.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            // The header data source holds the series and number that the form proposes in add
            // mode.
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR");
            // GetValue results are trimmed before they are compared or parsed.
            string series = header.GetValue("Series", 0).Trim();
            Assert.NotEqual("", series);
            Assert.Equal("1", header.GetValue("DocNum", 0).Trim());

            // The document is added through the API with the series the form proposed, so the
            // form's next proposal follows on from this document's number.
            var adjustment = (OperationTimeRecordingAdjustment)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            adjustment.Series = int.Parse(series);
            adjustment.U_DocDate = new DateTime(2026, 12, 14);
            // The line fields below fill the first line, index 0.
            adjustment.Lines.SetCurrentLine(0);
            adjustment.Lines.U_RscCode = "SAW";
            // Add returns 0 on success; otherwise ErrorDescription becomes the failure message.
            Assert.True(adjustment.Add() == 0, adjustment.ErrorDescription);

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = adjustment.DocNum.ToString();
            // In find mode, item 1 runs the search and loads the matching document into the form.
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal(adjustment.DocEntry.ToString(), header.GetValue("DocEntry", 0).Trim());
            var lines = (Gui.Matrix)form.Items.Item("lines").Specific;
            Assert.Equal(1, lines.RowCount);
            // Matrix rows are counted from 1, so row 1 is the only line.
            Assert.Equal("SAW", ((Gui.EditText)lines.GetCellSpecific("rccol", 1)).Value);

            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal(series, header.GetValue("Series", 0).Trim());
            // One document was added in this series, so the proposal is its number plus one.
            Assert.Equal((adjustment.DocNum + 1).ToString(), header.GetValue("DocNum", 0).Trim());
        }
    }
}
