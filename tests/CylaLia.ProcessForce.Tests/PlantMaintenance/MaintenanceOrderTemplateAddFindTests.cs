using System.Collections.Generic;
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
    /// The maintenance order template screen (menu DORBEFEN_MainOrdTemp) on a database of its own with
    /// 001's template object: it opens with its lists filled, a template added there is found again by
    /// its code, with its code box locked (the data handler moves on to the job scope box); added without
    /// hours per day, it is stored with 8 hours (as whole seconds). Find and add mode open the code box
    /// again: another template is found after it, and a third added.
    /// </summary>
    public class MaintenanceOrderTemplateAddFindTests
    {
        [Fact]
        public void ATemplateAddedOnItsScreenIsFoundAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_mot", "PlantMaintenance.MaintenanceOrderTemplate", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Priority");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrdTmp").LoadForm();
            Assert.True(messages.Count == 0, string.Join(" | ", messages));
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SEAL";
            ((Gui.EditText)form.Items.Item("JobScTbx").Specific).Value = "Replace the pump seal";
            form.Items.Item("1").Click();
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "VALVE";
            ((Gui.EditText)form.Items.Item("JobScTbx").Specific).Value = "Grease the valve";
            form.Items.Item("1").Click();
            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SEAL";
            form.Items.Item("1").Click();

            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Replace the pump seal", form.DataSources.DBDataSources.Item("@DORBEFEN_OMOT").GetValue("U_JobScope", 0).Trim());
            Assert.Equal(8 * 3600, int.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_OMOT").GetValue("U_HoursPerDay", 0).Trim()));
            Assert.False(form.Items.Item("CodeTbx").Enabled);

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            void Do(params string[] words) => run.Invoke(null, new object[] { application, words[0], words.Skip(1).ToList() });
            Do("menu", "1281");
            Do("set", form.UniqueID, "CodeTbx", "VALVE");
            Do("press", form.UniqueID, "1");
            Assert.Equal("Grease the valve", form.DataSources.DBDataSources.Item("@DORBEFEN_OMOT").GetValue("U_JobScope", 0).Trim());
            Do("menu", "1282");
            Do("set", form.UniqueID, "CodeTbx", "BELT");
            Do("set", form.UniqueID, "JobScTbx", "Tighten the belt");
            Do("press", form.UniqueID, "1");
            Assert.Equal("BELT | SEAL | VALVE", ClientUser.Rows(company, "SELECT \"Code\" FROM \"@DORBEFEN_OMOT\" ORDER BY 1"));
        }
    }
}
