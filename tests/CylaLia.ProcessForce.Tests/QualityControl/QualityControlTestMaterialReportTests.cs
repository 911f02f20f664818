// The QC test screen's right-click entry "transaction report" (DORBEFEN_CQTMtRpt) on a saved test opens the
// material report: the documents that moved the test's batches, with the batch's revision.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The test saves a test, seeds batch and transaction rows for it, opens the report from the
    /// right-click menu, and reads the report's data table.
    /// </summary>
    public class QualityControlTestMaterialReportTests
    {
        /// <summary>
        /// The helper passes the verb and its arguments to the non-public Commands.Run method
        /// through reflection.
        /// </summary>
        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void TheReportListsTheDocumentsOfTheTestsBatches()
        {
            // The database holds the QC test, additional batch details and configuration sets; the
            // returned Company is used for raw SQL and is disconnected in finally.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_mtrpt", "QualityControl.QualityControlTest", "AdditionalBatchDetails", "Configuration");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Report 1";
                // The test must be saved before the seeding SQL runs, because the statements below
                // update or select from the rows in @DORBEFEN_OQCT.
                form.Items.Item("1").Click();
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The rows form a chain: batch B1 on the test's line maps to batch master
                // SysNumber 1 of item I1, which log 1 links to document entry 5 of type 20, with
                // revision R1 in the additional details. That chain is the one report row asserted
                // below.
                rs.DoQuery("UPDATE \"@DORBEFEN_OQCT\" SET \"U_ItemCode\" = 'I1'; "
                    + "INSERT INTO \"@DORBEFEN_QCT2\" (\"DocEntry\", \"LineId\", \"U_Batch\") SELECT \"DocEntry\", 1, 'B1' FROM \"@DORBEFEN_OQCT\"; "
                    + "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'I1', 1, 'B1'); "
                    + "INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocNum\", \"DocType\") VALUES (1, 'I1', 5, 7, 20); "
                    + "INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\") VALUES (1, 'I1', 1, 10); "
                    + "INSERT INTO \"@DORBEFEN_OABT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_SysNumber\", \"U_DistNumber\", \"U_Revision\") VALUES ('1', '1', 'I1', 1, 'B1', 'R1')");
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Report 1";
                // Setting the remark again and clicking again reloads the test, so the form shows
                // the seeded item and batch.
                form.Items.Item("1").Click();

                // The user's right-click offers the entry, which the user clicks.
                bool offered = false;
                // The listener sets bubble to true so other handlers still run, and it records
                // offered only during the before phase of a right-click on this form.
                Gui.RightClickEventHandler listener = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID)
                        offered = form.Menu.Exists("DORBEFEN_CQTMtRpt");
                };
                application.RightClickEvent += listener;
                Run(application, "rclick", form.UniqueID, "RmkTbx");
                // The listener is removed straight after the right-click, so it cannot observe
                // later events.
                application.RightClickEvent -= listener;
                Assert.True(offered);
                // A click is simulated as two menu events, first the before phase and then the
                // after phase. Each MenuEvent is built with its non-public constructor, its
                // properties are set through reflection, and it is raised through the non-public
                // RaiseMenuEvent.
                foreach (bool before in new[] { true, false })
                {
                    var click = (Gui.MenuEvent)Activator.CreateInstance(typeof(Gui.MenuEvent), true);
                    typeof(Gui.MenuEvent).GetProperty("MenuUID").SetValue(click, "DORBEFEN_CQTMtRpt");
                    typeof(Gui.MenuEvent).GetProperty("BeforeAction").SetValue(click, before);
                    typeof(Gui.Application).GetMethod("RaiseMenuEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { click });
                }

                // Every open form is scanned by TypeEx, and the last match is kept.
                Gui.Form report = null;
                for (int i = 0; i < application.Forms.Count; i++)
                    if (application.Forms.Item(i).TypeEx == "DORBEFEN_CQTMtRpt")
                        report = application.Forms.Item(i);
                Assert.NotNull(report);
                Gui.DataTable data = report.DataSources.DataTables.Item("Data");
                // Only one row is expected, the single log entry that moved batch B1.
                Assert.Equal(1, data.Rows.Count);
                Assert.Equal(5, Convert.ToInt32(data.GetValue("DocEntry", 0)));
                Assert.Equal(20, Convert.ToInt32(data.GetValue("ObjType", 0)));
                Assert.Equal("R1", data.GetValue("U_Revision", 0));
                // Both forms are closed before the finally block disconnects the company.
                report.Close();
                form.Close();
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
