/*
 * A maintenance task is driven through the task form's own controls. Menu 1282, the code and
 * description, and item 1 store LUBE. Menu 1281, the code and item 1 bring it back in OK mode with
 * its description in @DORBEFEN_OTSK. Menu 1283 must then leave the form in find mode with no task
 * rows left, counted straight in the database through the returned Company.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintenance task screen (menu DORBEFEN_Task) on a database of its own with 001's task object:
    /// a task added there through its data handler is found again by its code, and Remove takes it away.
    /// </summary>
    public class TaskAddFindTests
    {
        [Fact]
        public void ATaskAddedOnItsScreenIsFoundAgainAndRemoved()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_md_task", "PlantMaintenance.Task", "PlantMaintenance.MaintainableItem", "PlantMaintenance.Priority");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Messages are stored as type plus text, so an error shows up as an entry starting
            // with smt_Error.
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "LUBE";
            ((Gui.EditText)form.Items.Item("DescTbx").Specific).Value = "Lubricate the bearings";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "LUBE";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            // OK mode after the search means a record was loaded, and its description is read back
            // from the form's data source.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Lubricate the bearings", form.DataSources.DBDataSources.Item("@DORBEFEN_OTSK").GetValue("U_Description", 0).Trim());

            application.ActivateMenuItem("1283");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            var tasks = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // The count is read as field 0. An empty table gives "0".
            tasks.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_OTSK\"");
            Assert.Equal("0", tasks.Fields.Item(0).Value.ToString());
        }
    }
}
