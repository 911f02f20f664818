// The complaint screen (menu DORBEFEN_CPL): opened from its menu, its resize handler lays out the
// transaction and document rows one and two rows below the revision row (at the item rows' spacing),
// the document link one pixel above its box and the reasons matrix under the item code label (the
// item and revision rows placed by its form XML, the rows it moves left unplaced there).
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
    public class ComplaintScreenLayoutTests
    {
        [Fact]
        public void TheComplaintScreenLaysOutTheTransactionAndDocumentRowsBelowTheRevision()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_cpl2", "QualityControl.Complaint");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Gui.Items items = form.Items;
            int row = items.Item("ItmNamTbx").Top - items.Item("ItmCodTbx").Top - items.Item("ItmNamTbx").Height + items.Item("RevTbx").Height;
            Assert.Equal(items.Item("RevTbx").Left, items.Item("TrsTypCmb").Left);
            Assert.Equal(items.Item("RevTbx").Top + row, items.Item("TrsTypCmb").Top);
            Assert.Equal(items.Item("RevTbx").Top + row * 2, items.Item("DocNoTbx").Top);
            Assert.Equal(items.Item("DocNoTbx").Top - 1, items.Item("DocNoLnk").Top);
            Assert.Equal(items.Item("ItmCodLnk").Left, items.Item("DocNoLnk").Left);
            Assert.Equal(items.Item("ItmCodLbl").Left, items.Item("cplRsnMtx").Left);
        }
    }
}
