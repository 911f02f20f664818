// The batch traceability selection criteria (menu DORBEFEN_BTCr): the batch list opens the item's batches in the
// data selector, and the batch the user picks there becomes the criteria's batch and system number.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// Opens the criteria screen, drives the batch choice and the selector through the client's
    /// command runner, and checks the criteria's data sources afterwards.
    /// </summary>
    public class BatchTraceabilityBatchPickTests
    {
        [Fact]
        public void TheBatchPickedInTheDataSelectorBecomesTheCriteriasBatch()
        {
            // Make returns the connected company, which the finally block disconnects.
            Company company = FreshDatabase.Make("sbo_test_gantt_btcr", "ItemDetails");
            // From here the company is disconnected even when an assertion fails.
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'JAM', 1, 'B-100'), (2, 'JAM', 2, 'B-200'), (3, 'TEA', 1, 'B-300')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Commands.Run is nonpublic in the client assembly, so reflection calls it with
                // the same command names a scripted user gives: choose and press.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_BTCr").LoadForm();
                Gui.UserDataSources criteria = form.DataSources.UserDataSources;
                // The item code is set before the choose, so the selector lists JAM's batches only
                // and not TEA's B-300.
                criteria.Item("ItemCode").ValueEx = "JAM";
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "BatchTbx", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                // The choose on BatchTbx must leave the data selector as the active form.
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Row 1 of the selector's data table is B-200, the row pressed below.
                Assert.Equal("B-200", selector.DataSources.DataTables.Item("dataTable").GetValue("DistNumber", 1));
                // Selecting grid row 1 and then pressing selectBtn picks B-200, whose SysNumber in
                // OBTN is 2.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Assert.Equal("B-200", criteria.Item("Batch").ValueEx);
                Assert.Equal("2", criteria.Item("SysNumber").ValueEx);
                // Picking a batch leaves the item code as it was.
                Assert.Equal("JAM", criteria.Item("ItemCode").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
