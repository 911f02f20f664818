// The resource calendar screen (menu DORBEFEN_RSCAL, form DORBEFEN_RscCalendar): the add-row entry of the working
// hours matrix's right-click menu inserts a line before the clicked one. The matrix context menu finds
// the calendar's working hours (DORBEFEN_RCL1) by the matrix's UID, which the form binds to them.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Calendars
{
    public class ResourceCalendarRowContextMenuTests
    {
        [Fact]
        public void TheAddRowEntryInsertsAWorkingHoursLineBeforeTheClickedOne()
        {
            FreshDatabase.Make("sbo_test_rcl_rowmenu", "Calendars");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_RSCAL").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RCL1");
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue("U_Day", 0, "2");
            lines.InsertRecord(1);
            lines.SetValue("U_Day", 1, "3");
            ((Gui.Matrix)form.Items.Item("WrkHrsMtx").Specific).LoadFromDataSource();

            // The entry is clicked while the menu is shown: after the before event, before the after event.
            bool clicked = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || clicked || info.FormUID != form.UniqueID) return;
                clicked = true;
                application.ActivateMenuItem("DORBEFEN_RscCalendar|WrkHrsMtx|add");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "WrkHrsMtx", "DayCol", "1" } });

            Assert.True(clicked);
            Assert.Equal(3, lines.Size);
            Assert.Equal("2", lines.GetValue("U_Day", 1).Trim());
            Assert.Equal("3", lines.GetValue("U_Day", 2).Trim());
            form.Close();
        }
    }
}
