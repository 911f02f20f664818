// The bill of materials screen (menu DORBEFEN_2) on a database of its own: on the attachments folder, the Delete
// button takes the selected attachment line out of the bill.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// Each test makes its own database, connects the UI API and registers the screen's event
    /// handlers from the loaded UI assembly. It then drives the screen through the non-public
    /// Commands.Run method, found by reflection. Run takes the application, a command name and a
    /// list of words that starts with the form uid.
    /// </summary>
    public class BillOfMaterialsAttachmentDeleteTests
    {
        [Fact]
        public void DeleteTakesTheSelectedAttachmentOut()
        {
            FreshDatabase.Make("sbo_test_billofmaterials_attdel", "BillOfMaterials");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The connection holder is process-wide state; setting it here points the framework at
            // this test's application before any handler is registered.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM7");
            foreach (var path in new[] { "recipe.pdf", "label.png" })
            {
                // Each path is appended as a new last record, and Size - 1 after the insert is
                // that record's index, so recipe.pdf lands at 0 and label.png at 1.
                attachments.InsertRecord(attachments.Size);
                attachments.SetValue("U_AttPath", attachments.Size - 1, path);
            }
            ((Gui.Matrix)form.Items.Item("Attachment").Specific).LoadFromDataSource();

            // Three presses in order: open the attachments folder (tab_0), select row 1 of the
            // Attachment matrix, then press Delete. Row 1 is recipe.pdf, record 0, because matrix
            // rows count from 1.
            foreach (var action in new[] { new[] { "tab_0" }, new[] { "Attachment", "1" }, new[] { "AttDelBtn" } })
            {
                var words = new List<string> { form.UniqueID };
                words.AddRange(action);
                run.Invoke(null, new object[] { application, "press", words });
            }

            // Only label.png remains, now at index 0; Trim strips any padding around the stored
            // value.
            Assert.Equal(1, attachments.Size);
            Assert.Equal("label.png", attachments.GetValue("U_AttPath", 0).Trim());
        }

        // Delete on a new bill leaves it in add mode, so the bill can still be added.
        [Fact]
        public void DeleteOnANewBillKeepsItInAddMode()
        {
            FreshDatabase.Make("sbo_test_billofmaterials_attdeladd", "BillOfMaterials", "ItemDetails");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM7");
            foreach (var path in new[] { "recipe.pdf", "label.png" })
            {
                attachments.InsertRecord(attachments.Size);
                attachments.SetValue("U_AttPath", attachments.Size - 1, path);
            }
            ((Gui.Matrix)form.Items.Item("Attachment").Specific).LoadFromDataSource();
            // Same three presses as the first test, with each word list built by joining the form
            // uid and the action.
            foreach (var action in new[] { new[] { "tab_0" }, new[] { "Attachment", "1" }, new[] { "AttDelBtn" } })
                run.Invoke(null, new object[] { application, "press", new List<string>(new[] { form.UniqueID }.Concat(action)) });

            Assert.Equal(1, attachments.Size);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
        }

        // Display clicks the selected line's full path, the matrix's column 5 (its sixth, as on the complaint screen).
        [Fact]
        public void DisplayClicksTheSelectedAttachmentsFullPath()
        {
            FreshDatabase.Make("sbo_test_billofmaterials_bomatt", "BillOfMaterials");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM7");
            foreach (var path in new[] { "recipe.pdf", "label.png" })
            {
                attachments.InsertRecord(attachments.Size);
                // Only U_FullPath is filled here, with /docs/ in front, so /docs/recipe.pdf is
                // record 0 and /docs/label.png is record 1.
                attachments.SetValue("U_FullPath", attachments.Size - 1, "/docs/" + path);
            }
            ((Gui.Matrix)form.Items.Item("Attachment").Specific).LoadFromDataSource();
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "tab_0" } });
            // Selects matrix row 2, /docs/label.png, the row the Display press is expected to
            // click.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Attachment", "2" } });

            string clicked = null;
            // Records the column and row of the after-action click on the Attachment matrix;
            // bubble stays true so the other handlers still run.
            Gui.ItemEventHandler record = (string formUid, ref Gui.ItemEvent e, out bool bubble) =>
            {
                bubble = true;
                if (e.ItemUID == "Attachment" && e.EventType == Gui.BoEventTypes.et_CLICK && !e.BeforeAction) clicked = e.ColUID + " " + e.Row;
            };
            // The recorder is attached only around the Display press and removed right after, so
            // clicks from the earlier presses are not captured.
            application.ItemEvent += record;
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "AttDspBtn" } });
            application.ItemEvent -= record;

            // fpathCol is the full path column and 2 the selected row, so the expected string is
            // "fpathCol 2".
            Assert.Equal("fpathCol 2", clicked);
        }
    }
}
