// The operation time recording adjustment screen (menu DORBEFEN_87), its item handler (piece .14): Copy To
// "adjustment" on a found adjustment opens a new adjustment whose lines adjust that adjustment's lines; a
// recording picked to copy from fills the lines and warns of its finished manufacturing orders, an adjustment
// picked in the data selector (its only row) to copy from fills them too; a line's
// changed end time, the recalculation confirmed, sets its working hours; the distribution rule picked from
// a line's rule link lands in the line; a line's operation, resource and order links ask for their screens'
// menu entries (refused by the stand-in licence server).
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsAdjustmentJobsTests
    {
        /// <summary>
        /// Must run before FormDispatcher loads a form, so that the loaded form's events reach the
        /// registered handlers.
        /// </summary>
        static Gui.Application StartClient()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        /// <summary>
        /// Commands.Run is a non-public static method of the SAPbouiCOM assembly; it takes the
        /// client, a verb and the verb's string arguments as a list.
        /// </summary>
        static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void AnAdjustmentCopiedToAnAdjustmentGivesItsLinesToTheNewOne()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_cpy", "OperationTimeRecordings", "OperationTimeRecordingsAdjustment");
            Gui.Application application = StartClient();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            // One line (order entry 7, operation CUT, resource SAW, 2 resources, 90 min) that the
            // copy is expected to carry over.
            var adjustment = new OperationTimeRecordingAdjustment(string.Empty);
            adjustment.Series = int.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("Series", 0).Trim());
            adjustment.Lines.SetCurrentLine(0);
            adjustment.Lines.U_MORDocEntry = 7;
            adjustment.Lines.U_MORDocNum = "17";
            adjustment.Lines.U_OprCode = "CUT";
            adjustment.Lines.U_RscCode = "SAW";
            adjustment.Lines.U_TimeType = RecordingTimeType.Run;
            adjustment.Lines.U_NrOfResources = 2;
            adjustment.Lines.U_WorkingHours = TimeSpan.FromMinutes(90);
            // Add returns 0 on success; otherwise ErrorDescription becomes the assertion message.
            Assert.True(adjustment.Add() == 0, adjustment.ErrorDescription);

            // Menu item 1281 is activated, the DocNum is typed into porDNmBox and item 1 is
            // clicked; the copy later shows this adjustment's DocEntry, so the form had loaded it.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = adjustment.DocNum.ToString();
            form.Items.Item("1").Click();
            // Choosing TOADT in the CpyTo field starts the copy.
            Run(application, "set", form.UniqueID, "CpyTo", "TOADT");

            // The copy opens as a new active form, so its UniqueID differs from the source's.
            Gui.Form copy = application.Forms.ActiveForm;
            Assert.NotEqual(form.UniqueID, copy.UniqueID);
            Gui.DBDataSource lines = copy.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            // U_BaseEntry holds the source adjustment's DocEntry; order entry 7, CUT, SAW and 2
            // resources come from the source line.
            Assert.Equal(adjustment.DocEntry + " 7 CUT SAW 2", string.Join(" ", lines.GetValue("U_BaseEntry", 0).Trim(), lines.GetValue("U_MORDocEntry", 0).Trim(),
                lines.GetValue("U_OprCode", 0).Trim(), lines.GetValue("U_RscCode", 0).Trim(), lines.GetValue("U_NrOfResources", 0).Trim()));
        }

        [Fact]
        public void ARecordingPickedToCopyFromFillsTheLinesAndWarnsOfItsFinishedOrders()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_manufacturingorder_cfr", "OperationTimeRecordings", "OperationTimeRecordingsAdjustment", "ManufacturingOrder");
            ((SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery(@"INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_Status"") VALUES (7, 17, 'FI')");
            Gui.Application application = StartClient();
            var messages = new List<string>();
            // Collects each status bar text so the warning can be found after the pick.
            application.StatusBarEvent += (text, type) => messages.Add(text);
            Gui.Form recordingForm = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            recording.Series = int.Parse(recordingForm.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("Series", 0).Trim());
            recording.Lines.SetCurrentLine(0);
            // The recording line points at order entry 7 with DocNum 17.
            recording.Lines.U_BaseEntry = 7;
            recording.Lines.U_BaseDocNum = "17";
            recording.Lines.U_OprCode = "CUT";
            recording.Lines.U_RscCode = "SAW";
            recording.Lines.U_TimeType = RecordingTimeType.Run;
            recording.Lines.U_NrOfResources = 1;
            Assert.True(recording.Add() == 0, recording.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            // Picks the recording by its DocNum in the hidden HidCFLBtn choose-from-list.
            Run(application, "choose", form.UniqueID, "HidCFLBtn", recording.DocNum.ToString());

            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            // U_MORDocNum 17 comes from the recording line's U_BaseDocNum, and U_BaseEntry holds
            // the recording's own DocEntry.
            Assert.Equal(recording.DocEntry + " 17 CUT", string.Join(" ", lines.GetValue("U_BaseEntry", 0).Trim(), lines.GetValue("U_MORDocNum", 0).Trim(), lines.GetValue("U_OprCode", 0).Trim()));
            // Contains needs an exact match, so the status text must be this id as it stands.
            Assert.Contains("DORBEFEN_ManOrdersInFinStatusWrng", messages);
        }

        [Fact]
        public void ALinesChangedEndTimeConfirmedSetsItsWorkingHours()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_val", "OperationTimeRecordingsAdjustment");
            Gui.Application application = StartClient();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            // The line is written straight into the data source and then loaded into the matrix,
            // without any form events.
            lines.InsertRecord(0);
            foreach (var field in new[] { "U_RscCode=SAW", "U_StartDate=20261214", "U_StartTime=800", "U_EndDate=20261214", "U_EndTime=1030" })
                lines.SetValue(field.Split('=')[0], 0, field.Split('=')[1]);
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();

            // The end time typed (as the data source holds it); the question's first button (Yes) is the answer
            // of a client reading no input.
            Run(application, "cell", form.UniqueID, "lines", "etcol", "1", "1030");
            // 08:00 to 10:30 is 2.5 h, stored as 9000 seconds; the value is parsed with the
            // invariant culture.
            Assert.Equal(9000.0, double.Parse(lines.GetValue("U_WorkingHours", 0), System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TheRulePickedFromALinesRuleLinkLandsInTheLine()
        {
            var company = FreshDatabase.Make("sbo_test_manufacturingorder_rul", "OperationTimeRecordingsAdjustment");
            var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Distribution rule CC1 is in dimension 1 and active.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            Gui.Application application = StartClient();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            lines.InsertRecord(0);
            lines.SetValue("U_RscCode", 0, "SAW");
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();

            // The link on the OcrCodeDS cell of row 1 opens the selection form, which becomes the
            // active form.
            Run(application, "link", form.UniqueID, "lines", "OcrCodeDS", "1");
            Gui.Form selection = application.Forms.ActiveForm;
            // Picks CC1 in column Col02 of row 1 of item 3, then press "1" confirms the selection.
            Run(application, "choose", selection.UniqueID, "3", "Col02", "1", "CC1");
            Run(application, "press", selection.UniqueID, "1");
            // The pick must reach the adjustment's line data source, not just the selection form.
            Assert.Equal("CC1", lines.GetValue("U_OcrCode", 0).Trim());
        }

        [Fact]
        public void AnAdjustmentPickedToCopyFromFillsTheLines()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_cfa", "OperationTimeRecordingsAdjustment");
            Gui.Application application = StartClient();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            var adjustment = new OperationTimeRecordingAdjustment(string.Empty);
            adjustment.Series = int.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("Series", 0).Trim());
            adjustment.Lines.SetCurrentLine(0);
            adjustment.Lines.U_OprCode = "CUT";
            adjustment.Lines.U_RscCode = "SAW";
            adjustment.Lines.U_NrOfResources = 1;
            // This adjustment is the only one in the new database, so it is the data selector's
            // only row.
            Assert.True(adjustment.Add() == 0, adjustment.ErrorDescription);

            // The data selector passes its only row at once.
            Run(application, "set", form.UniqueID, "CpyFrom", "ATR");

            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            // U_BaseEntry holds the picked adjustment's DocEntry.
            Assert.Equal(adjustment.DocEntry + " CUT SAW", string.Join(" ", lines.GetValue("U_BaseEntry", 0).Trim(), lines.GetValue("U_OprCode", 0).Trim(), lines.GetValue("U_RscCode", 0).Trim()));
        }

        [Fact]
        public void ALinesLinksAskForItsOperationResourceAndOrderScreens()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_alk", "OperationTimeRecordingsAdjustment", "Operations", "Resources");
            Gui.Application application = StartClient();
            // The three menu entries are added under 4352 so the client knows the ids the links
            // ask for.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_14\" FatherUID=\"4352\" String=\"Operations\"/>" +
                "<Menu UniqueID=\"DORBEFEN_12\" FatherUID=\"4352\" String=\"Resources\"/><Menu UniqueID=\"DORBEFEN_6\" FatherUID=\"4352\" String=\"Orders\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Every menu event is passed on; only before-action events with the DORBEFEN_ prefix
            // are recorded, so each link counts once.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            lines.InsertRecord(0);
            lines.SetValue("U_OprCode", 0, "CUT");
            lines.SetValue("U_RscCode", 0, "SAW");
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();

            // The links are pressed on row 1 in the order operation, resource, order.
            foreach (string column in new[] { "occol", "rccol", "mdcol" })
                Run(application, "link", form.UniqueID, "lines", column, "1");
            // The order of the ids recorded must match the order of the links: occol asks for
            // DORBEFEN_14, rccol for DORBEFEN_12, and mdcol for DORBEFEN_6.
            Assert.Equal(new[] { "DORBEFEN_14", "DORBEFEN_12", "DORBEFEN_6" }, asked);
        }
    }
}
