using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Label
{
    // The Labels screen shows the file kept for a label (the blob objects table, where its Browse button
    // stores the picked file) in its File Name box when the label is found. The Browse and Save File buttons
    // themselves open the real file pickers, which no test drives.
    public class LabelFileTests
    {
        [Fact]
        public void AFoundLabelShowsTheFileKeptForIt()
        {
            Company company = FreshDatabase.Make("sbo_test_label_labelfile", "Label", "BlobObjects");
            try
            {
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
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "LabCodeTxt", "PALLET" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                using (var rs = new CTRecordset())
                {
                    rs.DoQuery("INSERT INTO \"@DORBEFEN_BLOB\" (\"Code\", \"Name\", \"U_TableCode\", \"U_TableName\", \"U_FileName\", \"U_FileData\") VALUES ('1', '1', @p0, @p1, @p2, @p3)",
                        "PALLET", "DORBEFEN_OLAB", "/labels/pallet.lbl", Convert.ToBase64String(new byte[] { 1, 2 }));
                }

                application.ActivateMenuItem("1281");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodeTxt", "PALLET" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("/labels/pallet.lbl", form.DataSources.UserDataSources.Item("FileNameDs").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
