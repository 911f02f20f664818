// The time recording reasons screen (form type DORBEFEN_ReasTimeRec, its form XML): opened for a line of
// an operation time recording, it shows the line's resource and the line's reasons with their names,
// offers an empty row to add one more, and is editable only while the recording is being added. A row that is
// no scrap (SC) row picks its code from the rework reasons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingReasonsScreenTests
    {
        /// <summary>
        /// The second test appends _rw, so each test has its own database.
        /// </summary>
        const string Database = "sbo_test_mo_otrreas";

        [Fact]
        public void TheLinesReasonsShowWithTheirNamesAndAnEmptyRowWhileTheRecordingIsAdded()
        {
            FreshDatabase.Make(Database, "OperationTimeRecordings", "Resources", "Rework.ScrapReason", "Rework.ReworkReason");
            // Rows are written straight into PostgreSQL; both INSERT statements go in one command.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"") VALUES ('1', '1', 'SAW', 'Band saw');
                    INSERT INTO ""@DORBEFEN_OSCRS"" (""Code"", ""Name"") VALUES ('CUT', 'Wrong cut')", db))
                    fill.ExecuteNonQuery();
            }
            // The recording is never added; LoadData reads it from memory.
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eOperationTimeRecording);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_LineNum = 1;
            recording.Lines.U_RscCode = "SAW";
            recording.Reasons.SetCurrentLine(0);
            recording.Reasons.U_LineNum = 1;
            recording.Reasons.U_BaseLine = 1;
            recording.Reasons.U_ReasonType = "SC";
            recording.Reasons.U_ReasonCode = "CUT";
            recording.Reasons.U_Qty = 2;

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // Eight hex digits of a new Guid keep the form uids unique across runs.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml"));
            foreach (string uid in new[] { "P" + id, "R" + id })
            {
                // The replace only takes effect while the XML holds this exact FormType text
                // followed by an empty uid; otherwise both copies load with the text unchanged.
                string one = xml.Replace("FormType=\"DORBEFEN_ReasTimeRec\" uid=\"\"", "FormType=\"DORBEFEN_ReasTimeRec\" uid=\"" + uid + "\"");
                application.LoadBatchActions(ref one);
            }
            // The P copy serves only as the parent, whose mode LoadData is given to work with.
            Gui.Form parent = application.Forms.Item("P" + id);
            Gui.Form reasons = application.Forms.Item("R" + id);
            parent.Mode = Gui.BoFormMode.fm_ADD_MODE;

            // GetMethod without flags finds only public members, so LoadData is public and static;
            // the last argument is the line number 1.
            Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings.OperationTimeRecordingReasonsForm")
                .GetMethod("LoadData").Invoke(null, new object[] { parent, recording, reasons, 1 });

            Assert.Equal("SAW", reasons.DataSources.UserDataSources.Item("ResCode").ValueEx);
            Assert.Equal("Band saw", reasons.DataSources.UserDataSources.Item("RscName").ValueEx);
            Gui.DataTable table = reasons.DataSources.DataTables.Item("Reasons");
            Assert.Equal(new[] { "1|SC|CUT|Wrong cut|2", "1||||0" },
                Enumerable.Range(0, table.Rows.Count)
                    .Select(i => string.Join("|", table.GetValue("U_BaseLine", i), table.GetValue("U_ReasonType", i), table.GetValue("U_ReasonCode", i),
                        table.GetValue("ReasonName", i), Convert.ToDouble(table.GetValue("U_Qty", i))))
                    .ToArray());
            // With the parent in add mode, the reasons form is expected to end up in OK mode.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, reasons.Mode);
        }

        [Fact]
        public void ARowThatIsNoScrapRowTakesItsCodeFromTheReworkReasons()
        {
            // This database has no Resources module; only the reason tables are needed.
            FreshDatabase.Make(Database + "_rw", "OperationTimeRecordings", "Rework.ScrapReason", "Rework.ReworkReason");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database + "_rw"))
            {
                db.Open();
                // REDO exists only among the rework reasons, not the scrap reasons.
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_ORWRS"" (""Code"", ""Name"") VALUES ('REDO', 'Weld again')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string uid = "RW" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml"))
                .Replace("FormType=\"DORBEFEN_ReasTimeRec\" uid=\"\"", "FormType=\"DORBEFEN_ReasTimeRec\" uid=\"" + uid + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form reasons = application.Forms.Item(uid);
            Gui.DataTable table = reasons.DataSources.DataTables.Item("Reasons");
            // One row of type RW with no code yet.
            table.Rows.Add();
            table.SetValue("U_ReasonType", 0, "RW");
            var grid = (Gui.Grid)reasons.Items.Item("EmplTmeRec").Specific;
            // the code column has no list of its own until the handler sets one: it starts on the scrap rows' list
            ((Gui.EditTextColumn)grid.Columns.Item("U_ReasonCode")).ChooseFromListUID = "SCReasonCode";

            // Picks REDO in row 0 of the grid's U_ReasonCode column, as a user choosing from the
            // column's list would.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { reasons.UniqueID, "EmplTmeRec", "U_ReasonCode", "0", "REDO" } });

            // Weld again is found only in @DORBEFEN_ORWRS, so seeing it in the row shows the RW
            // row was looked up in the rework reasons, although the column started on the scrap
            // list.
            Assert.Equal("REDO|Weld again", table.GetValue("U_ReasonCode", 0) + "|" + table.GetValue("ReasonName", 0));
        }
    }
}
