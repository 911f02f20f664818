using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;
using WinForms = System.Windows.Forms;

namespace CylaLia.ProcessForce.Tests.Label
{
    // The Labels screen's Browse button: the file picked in the file dialog is kept in the database for
    // the label (the blob objects table) and its path shows in the File Name box.
    public class LabelFileTests
    {
        [Fact]
        public void TheFilePickedByBrowseIsKeptForTheLabelAndShown()
        {
            Company company = FreshDatabase.Make("sbo_test_s21s21lp_labelfile", "Label", "BlobObjects");
            try
            {
                string file = Path.Combine(Path.GetTempPath(), "s21lp-pallet.lbl");
                File.WriteAllText(file, "^XA^FDPALLET^FS^XZ");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                for (int i = application.Forms.Count - 1; i >= 0; i--)
                {
                    // a labels form another test left open (the form's UID is fixed) is closed first
                    if (application.Forms.Item(i).TypeEx == "DORBEFEN_Label")
                        application.Forms.Item(i).Close();
                }

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_61").LoadForm();
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodeTxt", "PALLET" } });
                PickInNextFileDialog(file);
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "browseBtn" } });

                Assert.Equal(file, form.DataSources.UserDataSources.Item("FileNameDs").ValueEx);
                using (var rs = new CTRecordset())
                {
                    rs.DoQuery("SELECT \"U_FileData\" FROM \"@DORBEFEN_BLOB\" WHERE \"U_TableCode\" = 'PALLET' AND \"U_TableName\" = 'DORBEFEN_OLAB'");
                    Assert.Equal("^XA^FDPALLET^FS^XZ", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)rs.Fields.Item(0).Value)));
                }
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>Types the path into the next file dialog and presses its Open button, as a user does.</summary>
        static void PickInNextFileDialog(string path)
        {
            new Thread(() =>
            {
                const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                for (int i = 0; i < 300; i++)
                {
                    Thread.Sleep(100);
                    WinForms.Form dialog = null;
                    try
                    {
                        dialog = WinForms.Application.OpenForms.Cast<WinForms.Form>().FirstOrDefault(f => f.GetType().GetField("owner", hidden)?.GetValue(f) is WinForms.FileDialog);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    if (dialog == null)
                        continue;
                    dialog.Invoke((Action)(() =>
                    {
                        object owner = dialog.GetType().GetField("owner", hidden).GetValue(dialog);
                        ((WinForms.Control)typeof(WinForms.FileDialog).GetField("fileNameComboBox", hidden).GetValue(owner)).Text = path;
                        ((WinForms.Button)typeof(WinForms.FileDialog).GetField("openSaveButton", hidden).GetValue(owner)).PerformClick();
                    }));
                    return;
                }
            }) { IsBackground = true }.Start();
        }
    }
}
