// The quality plan screen (menu DORBEFEN_OQPL, form DORBEFEN_QualityPlan): the add-row entry of the plan
// lines matrix's right-click menu inserts a line before the clicked one. The matrix context menu finds
// the plan's lines (DORBEFEN_QPL1) by the matrix's UID, so the plan object holds them as a child.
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
    public class QualityPlanRowContextMenuTests
    {
        [Fact]
        public void TheAddRowEntryInsertsAPlanLineBeforeTheClickedOne()
        {
            FreshDatabase.Make("sbo_test_qpl_rowmenu", "QualityControl.QualityPlan");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQPL").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_QPL1");
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue("U_LetterCode", 0, "B");
            lines.InsertRecord(1);
            lines.SetValue("U_LetterCode", 1, "C");
            ((Gui.Matrix)form.Items.Item("QPLinesMtx").Specific).LoadFromDataSource();

            // The entry is clicked while the menu is shown: after the before event, before the after event.
            bool clicked = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || clicked || info.FormUID != form.UniqueID) return;
                clicked = true;
                application.ActivateMenuItem("DORBEFEN_QualityPlan|QPLinesMtx|add");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "QPLinesMtx", "CodeLetter", "1" } });

            Assert.True(clicked);
            Assert.Equal(3, lines.Size);
            Assert.Equal("B", lines.GetValue("U_LetterCode", 1).Trim());
            Assert.Equal("C", lines.GetValue("U_LetterCode", 2).Trim());
            form.Close();
        }
    }
}
