/*
 * Checks the settings screen's task list rule without opening its selector: a company is prepared
 * and the settings table installed through the DI API, a bare form of type DORBEFEN_PDCSettings is
 * built from batch XML with one data source over @DORBEFEN_OPDC, and a hand-made selection event
 * is passed straight to the handler registered for that form type. The test then expects the
 * picked query key in U_TaskListID and the form switched to update mode. Install runs before the
 * form is built, whose data source names that table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Rest
{
    /// <summary>
    /// The shop floor terminal settings screen (form DORBEFEN_PDCSettings over @DORBEFEN_OPDC): the
    /// task list picked in its data selector goes into the settings shown on the screen.
    /// </summary>
    public class PDCSettingsScreenTests
    {
        [Fact]
        public void PickedTaskListIsWrittenToTheSettingsAndTheScreenAsksToBeSaved()
        {
            Company company = ApiDatabase.Prepare();
            Install(company);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            // A new form id per run, "FPDC" plus the first 8 of the 32 hex digits of a new Guid,
            // 12 characters in all, so no form left from another run shares it.
            string uid = "FPDC" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"DORBEFEN_PDCSettings\" title=\"PDC Settings\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"@DORBEFEN_OPDC\"/></action></dbdatasources></datasources>" +
                "</form></action></forms></Application>";
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.Form form = ConnectionHolder.Application.Forms.Item(uid);
            Gui.DBDataSource settings = form.DataSources.DBDataSources.Item("@DORBEFEN_OPDC");
            // InsertRecord(0) gives the data source a row 0 to write to; starting U_TaskListID at
            // 3 and the form in OK mode lets both asserts detect a change.
            settings.InsertRecord(0);
            settings.SetValue("U_TaskListID", 0, "3");
            form.Mode = Gui.BoFormMode.fm_OK_MODE;

            // The event carries the form id and the DORBEFEN_PDCSettings type; its Values entry 1
            // holds one picked row with IntrnalKey 12 and QName 'Open tasks'.
            var selection = new DataSelectotEventArgs("", uid, 0, "IC", "", false, "DORBEFEN_PDCSettings");
            selection.Values.Add(1, new Dictionary<string, object> { { "IntrnalKey", 12 }, { "QName", "Open tasks" } });
            // The handler is looked up by form type; the cast throws if it is of another type, and
            // NotNull fails the test when the lookup finds nothing.
            var handler = (ApplicationItemEvent)ItemEventRegister.GetProperEvent("DORBEFEN_PDCSettings");
            Assert.NotNull(handler);
            handler.OnDataSelectionAfter(uid, selection);

            // Trim lets padding around the stored value pass; the expected 12 comes from
            // IntrnalKey, not from QName.
            Assert.Equal("12", settings.GetValue("U_TaskListID", 0).Trim());
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
        }

        /// <summary>The settings table as the database install leaves it, with the one field the screen's rule writes.</summary>
        static void Install(Company company)
        {
            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            // Returns early when the table already exists, so a rerun against the same company
            // adds neither the table nor its field twice.
            if (table.GetByKey("DORBEFEN_OPDC"))
            {
                return;
            }
            // The table is named without "@" here; the field below names the same table with the
            // "@" prefix.
            table.TableName = "DORBEFEN_OPDC";
            table.TableDescription = "PDC Settings";
            table.TableType = BoUTBTableType.bott_MasterData;
            // Add returns 0 on success, so any other code fails the test at this step.
            Assert.Equal(0, table.Add());
            var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
            field.TableName = "@DORBEFEN_OPDC";
            field.Name = "TaskListID";
            field.Description = "Task List";
            // A numeric field of edit size 11 to hold the task list key.
            field.Type = BoFieldTypes.db_Numeric;
            field.EditSize = 11;
            Assert.Equal(0, field.Add());
        }
    }
}
