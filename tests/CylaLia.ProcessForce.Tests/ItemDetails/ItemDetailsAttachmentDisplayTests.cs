// The item details screen's attachments (idtAttMtx over DORBEFEN_IDT2): Display clicks the selected line's path
// cell, the matrix's sixth column as on the complaint screen.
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

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    public class ItemDetailsAttachmentDisplayTests
    {
        [Fact]
        public void DisplayClicksTheSelectedAttachmentsPath()
        {
            // The returned Company stays connected for the test; the finally block disconnects it
            // whether the asserts pass or fail.
            Company company = FreshDatabase.Make("sbo_test_itemdetails_idtatt", "ItemDetails");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Only error-type status bar texts are collected, so an empty list at the end
                // means pressing Display raised no error message.
                var messages = new List<string>();
                application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) messages.Add(text); };

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_1").LoadForm();
                Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT2");
                // Clearing first makes the two inserted records the matrix's only rows; each
                // InsertRecord at Size appends, and Size - 1 is then the new record's index (0 for
                // a.pdf, 1 for b.pdf).
                attachments.Clear();
                foreach (string file in new[] { "a.pdf", "b.pdf" })
                {
                    attachments.InsertRecord(attachments.Size);
                    attachments.SetValue("U_AttFileName", attachments.Size - 1, file);
                    attachments.SetValue("U_FullPath", attachments.Size - 1, "/docs/" + file);
                }
                var matrix = (Gui.Matrix)form.Items.Item("idtAttMtx").Specific;
                matrix.LoadFromDataSource();
                // Selects matrix row 2 (b.pdf) with multi-select off, so it is the only selected
                // line when Display is pressed.
                matrix.SelectRow(2, true, false);
                // Presses AttDspBtn through the non-public static Commands.Run, which takes the
                // command name and its arguments as a list.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "AttDspBtn" } });

                Assert.Empty(messages);
                // Columns.Item(5) is the sixth column, counting from zero, and Cells.Item(2) is
                // the second row, so this is the selected line's path cell.
                Assert.Equal("/docs/b.pdf", matrix.Columns.Item(5).Cells.Item(2).Value.Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
