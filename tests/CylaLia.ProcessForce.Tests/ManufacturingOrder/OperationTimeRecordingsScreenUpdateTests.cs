// The operation time recording screen (menu DORBEFEN_86) on a database of its own with 001's time
// recording object: a recording found by its number and given remarks is updated through the
// screen's data handler (the recording object under the type it asks for) and stored.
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
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Runs the update path end to end: a recording is added through the document API, found on the
    /// screen by the number the add gave it, given new remarks through the screen, and then read
    /// back from the table.
    /// </summary>
    public class OperationTimeRecordingsScreenUpdateTests
    {
        [Fact]
        public void AFoundRecordingsRemarksAreUpdated()
        {
            FreshDatabase.Make("sbo_test_mo_otr_update", "OperationTimeRecordings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            // The series comes from the freshly loaded form's header data source, so the recording
            // added through the API uses the series the screen itself starts with; int.Parse
            // throws if that value is blank.
            string series = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("Series", 0).Trim();
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            recording.Series = int.Parse(series);
            recording.U_DocDate = new DateTime(2026, 12, 14);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_RscCode = "SAW";
            recording.Lines.U_TimeType = RecordingTimeType.Run;
            recording.Lines.U_NrOfResources = 2;
            // Add returns 0 on success; on any other result the test fails with the document's
            // ErrorDescription as its message.
            Assert.True(recording.Add() == 0, recording.ErrorDescription);

            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = recording.DocNum.ToString();
            // Pressing item 1 with the DocNum typed loads the recording just added, and OK mode
            // shows it came up unchanged.
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            // Reaches a static, non-public Run method on the UI assembly's Commands type by
            // reflection; the "set" verb writes the remarks text into the form's rmkBox item.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new System.Collections.Generic.List<string> { form.UniqueID, "rmkBox", "Saw blade changed" } });
            // Editing the remarks must switch the form to update mode, so the second press of item
            // 1 stores the change instead of looking a recording up.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            form.Items.Item("1").Click();

            // Back in OK mode after the second press, the stored row is checked directly in
            // PostgreSQL, keyed by the DocEntry that Add filled in.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_mo_otr_update"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_Remarks"" FROM ""@DORBEFEN_OOTR"" WHERE ""DocEntry"" = " + recording.DocEntry, db))
                    Assert.Equal("Saw blade changed", read.ExecuteScalar());
            }
        }
    }
}
