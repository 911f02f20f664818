// The operation time recording screen (menu DORBEFEN_86, form type DORBEFEN_OperTimeRec, its form XML)
// on a database of its own with 001's time recording object: it opens in add mode with the default
// series and its first number; a recording saved before is found by its number, its line shown with
// its time type; back in add mode the next number is proposed.
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsScreenTests
    {
        [Fact]
        public void ARecordingIsFoundByItsNumberAndAddModeProposesTheNextNumber()
        {
            FreshDatabase.Make("sbo_test_mo_otr_screen", "OperationTimeRecordings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR");
            string series = header.GetValue("Series", 0).Trim();
            Assert.NotEqual("", series);
            Assert.Equal("1", header.GetValue("DocNum", 0).Trim());

            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            recording.Series = int.Parse(series);
            recording.U_DocDate = new DateTime(2026, 12, 14);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_RscCode = "SAW";
            recording.Lines.U_TimeType = RecordingTimeType.Run;
            recording.Lines.U_NrOfResources = 2;
            Assert.True(recording.Add() == 0, recording.ErrorDescription);

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = recording.DocNum.ToString();
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal(recording.DocEntry.ToString(), header.GetValue("DocEntry", 0).Trim());
            var lines = (Gui.Matrix)form.Items.Item("lines").Specific;
            Assert.Equal(1, lines.RowCount);
            Assert.Equal("SAW", ((Gui.EditText)lines.GetCellSpecific("rccol", 1)).Value);
            Assert.Equal("R", ((Gui.ComboBox)lines.GetCellSpecific("ttcol", 1)).Value);

            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal(series, header.GetValue("Series", 0).Trim());
            Assert.Equal((recording.DocNum + 1).ToString(), header.GetValue("DocNum", 0).Trim());
        }
    }
}
