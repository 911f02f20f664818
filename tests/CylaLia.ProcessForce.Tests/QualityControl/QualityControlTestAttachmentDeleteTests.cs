// The QC test screen's attachments (QctAttMtx over DORBEFEN_QCT7 and its buttons): Delete removes the
// selected attachment line and the matrix is redrawn from the rest.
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
    /// Builds its own database and disconnects in finally, whether the assertions pass or fail.
    /// </summary>
    public class QualityControlTestAttachmentDeleteTests
    {
        [Fact]
        public void DeleteRemovesTheSelectedAttachment()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qctatt", "QualityControl.QualityControlTest");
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
                Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_QCT7");
                // After the clear, the two appended records are a.pdf at index 0 and b.pdf at
                // index 1, each with its /docs/ path.
                attachments.Clear();
                foreach (string file in new[] { "a.pdf", "b.pdf" })
                {
                    attachments.InsertRecord(attachments.Size);
                    attachments.SetValue("U_FileName", attachments.Size - 1, file);
                    attachments.SetValue("U_FullPath", attachments.Size - 1, "/docs/" + file);
                }
                var matrix = (Gui.Matrix)form.Items.Item("QctAttMtx").Specific;
                // Loads the records into matrix rows 1 and 2.
                matrix.LoadFromDataSource();
                // Selects row 1 (a.pdf) without adding it to an existing selection.
                matrix.SelectRow(1, true, false);
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "AttDelBtn" } });

                // One row is left, and record 0 is now b.pdf, so the selected a.pdf is the one
                // removed.
                Assert.Equal(1, matrix.RowCount);
                Assert.Equal("b.pdf", attachments.GetValue("U_FileName", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
