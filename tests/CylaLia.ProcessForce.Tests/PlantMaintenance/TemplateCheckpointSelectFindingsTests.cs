/*
 * A single xUnit test loads the template checkpoint screen in a fresh database and appends three
 * finding rows to @DORBEFEN_TCH1. It then presses SelectBtn twice and, after each press, records
 * every row as code=select. Status bar messages are collected through the whole run, so any error
 * the screen shows fails the test.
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
    /// The template checkpoint screen's Select All button: while a coded finding is unselected it
    /// selects every coded finding; pressed again it clears them all. Rows without a code stay as
    /// they are.
    /// </summary>
    public class TemplateCheckpointSelectFindingsTests
    {
        [Fact]
        public void SelectAllTogglesTheCodedFindings()
        {
            FreshDatabase.Make("sbo_test_pm_tch_sel", "PlantMaintenance.TemplateCheckpoint", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority", "PlantMaintenance.Inspection");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
            Gui.DBDataSource findings = form.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
            // The rows are LEAK already selected, a row with no code, and LOW unselected. Because
            // LOW is unselected, the first press must select every coded row, giving LEAK=Y and
            // LOW=Y. The second press then finds no coded row unselected and clears both, giving
            // LEAK=N and LOW=N.
            foreach (var (code, select) in new[] { ("LEAK", "Y"), ("", "N"), ("LOW", "N") })
            {
                // InsertRecord at Size appends after the last row, so Size - 1 in the next lines
                // addresses the new row.
                findings.InsertRecord(findings.Size);
                findings.SetValue("U_FindCode", findings.Size - 1, code);
                findings.SetValue("U_Select", findings.Size - 1, select);
                findings.SetValue("U_General", findings.Size - 1, "N");
            }

            form.Items.Item("SelectBtn").Click();
            findings = form.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
            var afterFirst = new List<string>();
            for (int i = 0; i < findings.Size; i++)
                afterFirst.Add(findings.GetValue("U_FindCode", i).Trim() + "=" + findings.GetValue("U_Select", i).Trim());

            form.Items.Item("SelectBtn").Click();
            findings = form.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
            var afterSecond = new List<string>();
            for (int i = 0; i < findings.Size; i++)
                afterSecond.Add(findings.GetValue("U_FindCode", i).Trim() + "=" + findings.GetValue("U_Select", i).Trim());

            // Each message is stored as type + " " + text, so an error message begins with the
            // type name smt_Error. The row without a code is not asserted.
            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Contains("LEAK=Y", afterFirst);
            Assert.Contains("LOW=Y", afterFirst);
            Assert.Contains("LEAK=N", afterSecond);
            Assert.Contains("LOW=N", afterSecond);
        }
    }
}
