/*
 * Writes two rows into @DORBEFEN_UHIS, opens the history screen through the form dispatcher, and
 * checks the data table InsHisData that the screen fills from them.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Forms
{
    /// <summary>
    /// The installation history screen opened from its menu (DORBEFEN_InstallationHistory) lists the
    /// installations of @DORBEFEN_UHIS, newest first.
    /// </summary>
    public class InstallationHistoryScreenTests
    {
        [Fact]
        public void TheHistoryOpenedFromItsMenuListsTheInstallations()
        {
            // Make returns the connected company, whose recordset writes both rows before the form
            // reads the table.
            Company company = FreshDatabase.Make("sbo_test_forms_install_history", "InstallationHistory");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_UHIS\" (\"Code\", \"U_CreateDate\", \"U_DbVer\") VALUES ('1', '2026-11-02', '4.440'), ('2', '2026-12-01', '4.444')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InstallationHistory").LoadForm();

            Gui.DataTable history = form.DataSources.DataTables.Item("InsHisData");
            // Both rows are listed, none added or dropped.
            Assert.Equal(2, history.Rows.Count);
            // Row 0 holds the second row's version, the one with the later create date, which is
            // how newest first is checked.
            Assert.Equal("4.444", history.GetValue("DatabaseVersion", 0));
        }
    }
}
