// The NCMR transaction screen (menu DORBEFEN_ONTR): Display clicks the selected attachment's full path, the
// attachments matrix's column 5 (its sixth, as on the complaint screen); Delete with nothing to delete leaves a
// new NCMR in add mode.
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
    /// Each test builds its own database, so neither test sees the other's records. The company is
    /// disconnected in finally even when an assertion fails.
    /// </summary>
    public class NcmrTransactionAttachmentDisplayTests
    {
        [Fact]
        public void DisplayClicksTheSelectedAttachmentsFullPath()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_ntratt", "QualityControl.NcmrTransaction");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // The Run method is looked up once and used for both presses.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ONTR").LoadForm();
                Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_NTR3");
                // Clearing first leaves only the two records added below in the data source.
                attachments.Clear();
                foreach (string file in new[] { "a.pdf", "b.pdf" })
                {
                    // Inserting at Size appends a record, and Size - 1 is then its 0-based index.
                    // Records 0 and 1 get /docs/a.pdf and /docs/b.pdf.
                    attachments.InsertRecord(attachments.Size);
                    attachments.SetValue("U_FullPath", attachments.Size - 1, "/docs/" + file);
                }
                ((Gui.Matrix)form.Items.Item("NTrAttMtx").Specific).LoadFromDataSource();
                // Pressing row 2 of the matrix makes it the row that Display acts on.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "NTrAttMtx", "2" } });

                string clicked = null;
                // Keeps only the after-action click on the attachments matrix, as "column row".
                // bubble stays true so the form's own handlers still run.
                Gui.ItemEventHandler record = (string formUid, ref Gui.ItemEvent e, out bool bubble) =>
                {
                    bubble = true;
                    if (e.ItemUID == "NTrAttMtx" && e.EventType == Gui.BoEventTypes.et_CLICK && !e.BeforeAction) clicked = e.ColUID + " " + e.Row;
                };
                // The handler is attached only around the Display press, which keeps the earlier
                // row press out of clicked.
                application.ItemEvent += record;
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "AttDspBtn" } });
                application.ItemEvent -= record;

                // fpathCol in row 2 is the full path cell of the pressed row.
                Assert.Equal("fpathCol 2", clicked);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void DeleteWithNoAttachmentKeepsANewNcmrInAddMode()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_ntrattdel", "QualityControl.NcmrTransaction");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                // The form is new and its attachments data source is left untouched, so Delete has
                // nothing to remove.
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ONTR").LoadForm();
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "AttDelBtn" } });

                // Delete with nothing to remove leaves the form in add mode.
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
