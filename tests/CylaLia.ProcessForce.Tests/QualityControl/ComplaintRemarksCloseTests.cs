// The complaint screen (menu DORBEFEN_CPL): its opening and closing remarks entry opens the remarks dialog
// and records it as the complaint's child; closing the dialog unlinks it again (the dialog's close-after
// handler reads its own parent link, so the form must still be there when that event comes).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class ComplaintRemarksCloseTests
    {
        [Fact]
        public void ClosingTheRemarksDialogUnlinksItFromTheComplaint()
        {
            FreshDatabase.Make("sbo_test_cpl_remarks", "QualityControl.Complaint");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form complaint = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
            complaint.Mode = Gui.BoFormMode.fm_OK_MODE; // the entry is offered on a shown complaint
            bool clicked = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || clicked || info.FormUID != complaint.UniqueID) return;
                clicked = true;
                application.ActivateMenuItem("DORBEFEN_OpClRemarks");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { complaint.UniqueID, "QcTestTbx" } });

            Assert.True(clicked);
            Gui.Form remarks = application.Forms.GetForm("DORBEFEN_OpClRemarks", 1);
            Assert.Equal(remarks.UniqueID, complaint.DataSources.UserDataSources.Item("ChildUID").ValueEx);

            remarks.Close();

            Assert.Equal("", complaint.DataSources.UserDataSources.Item("ChildUID").ValueEx);
            // The right-click menu closes, as the user's next action closes it, before the complaint does.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                .GetMethod("CloseMenu", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { application });
            complaint.Close();
        }
    }
}
