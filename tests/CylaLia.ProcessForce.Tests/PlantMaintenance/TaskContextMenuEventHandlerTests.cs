// The task screen (form DORBEFEN_Task): its Duplicate menu entry opens a new task in add mode with the
// header and the checklist lines of the task on screen (TaskContextMenuEventHandler).
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Single test of the task form's Duplicate menu entry: a header code and two checklist lines
    /// set only on screen must reappear on a new active form.
    /// </summary>
    public class TaskContextMenuEventHandlerTests
    {
        [Fact]
        public void DuplicateCopiesTheChecklistLines()
        {
            // No rows are seeded; the header code and the lines exist only in the form's data
            // sources and are never saved.
            Company company = FreshDatabase.Make("sbo_test_pm_taskdup", "PlantMaintenance.Task", "PlantMaintenance.MaintainableItem", "PlantMaintenance.Priority");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // A Duplicate entry is added under menu 1280 through a batch action; its UniqueID
                // is the string passed to ActivateMenuItem below.
                string menus = "<Application><Menus><action type=\"add\">" +
                    "<Menu UniqueID=\"Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/>" +
                    "</action></Menus></Application>";
                application.LoadBatchActions(ref menus);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
                form.DataSources.DBDataSources.Item("@DORBEFEN_OTSK").SetValue("Code", 0, "LUBE");
                Gui.DBDataSource line = form.DataSources.DBDataSources.Item("@DORBEFEN_TSK1");
                foreach (var code in new[] { "CP1", "CP2" })
                {
                    // Each code is appended at the end: the record is inserted at Size, then
                    // written at Size - 1, which is the new last record. For example, Size 0
                    // becomes 1 and record 0 gets CP1, then Size 1 becomes 2 and record 1 gets
                    // CP2.
                    line.InsertRecord(line.Size);
                    line.SetValue("U_CheckCode", line.Size - 1, code);
                }
                // Selecting the form makes it the active one when the Duplicate entry is
                // activated.
                form.Select();

                application.ActivateMenuItem("Duplicate");

                // The copy is taken as the active form after the menu call and must be a different
                // form from the original.
                Gui.Form copy = application.Forms.ActiveForm;
                Assert.NotEqual(form.UniqueID, copy.UniqueID);
                Assert.Equal("LUBE", copy.DataSources.DBDataSources.Item("@DORBEFEN_OTSK").GetValue("Code", 0).Trim());
                Gui.DBDataSource copyLines = copy.DataSources.DBDataSources.Item("@DORBEFEN_TSK1");
                // Blank codes are filtered out before the comparison, so empty records in the
                // copy's data source do not count, but CP1 must still come before CP2.
                Assert.Equal(new[] { "CP1", "CP2" },
                    Enumerable.Range(0, copyLines.Size).Select(i => copyLines.GetValue("U_CheckCode", i).Trim()).Where(c => c.Length > 0));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
