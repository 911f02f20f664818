// The downtime, rework and scrap reason screens (menus DORBEFEN_DTReason, DORBEFEN_RWReason, DORBEFEN_SCReason):
// a group picked in the group box's list (CFL_1) becomes the reason's group.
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each data row runs the same pick against one reason screen, with its own database, menu,
    /// objects and tables.
    /// </summary>
    public class ReasonGroupPickTests
    {
        /// <summary>
        /// The row values are the database suffix, the menu id, the reason and group object names
        /// passed to FreshDatabase, and the reason and group tables.
        /// </summary>
        [Theory]
        [InlineData("dt", "DORBEFEN_DTReason", "DownTimeReason", "Rework.DownTimeReasonGroup", "@DORBEFEN_ODTRS", "@DORBEFEN_ODTRG")]
        [InlineData("rw", "DORBEFEN_RWReason", "Rework.ReworkReason", "Rework.ReworkReasonGroup", "@DORBEFEN_ORWRS", "@DORBEFEN_ORWRG")]
        [InlineData("sc", "DORBEFEN_SCReason", "Rework.ScrapReason", "Scrap.ScrapReasonGroup", "@DORBEFEN_OSCRS", "@DORBEFEN_OSCRG")]
        public void TheGroupPickedInTheGroupBoxBecomesTheReasonsGroup(string db, string menu, string reasons, string groups, string table, string groupTable)
        {
            // Each case gets its own database, so the three cases share no groups.
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_" + db, reasons, groups);
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // G1 is the only group the list can offer.
            rs.DoQuery("INSERT INTO \"" + groupTable + "\" (\"Code\", \"Name\") VALUES ('G1', 'Group one')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            try
            {
                application.ActivateMenuItem("1282");
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "grpCodCmb", "G1" } });

                // The pick is read from U_ReasonGroup of that case's reason header table.
                Assert.Equal("G1", form.DataSources.DBDataSources.Item(table).GetValue("U_ReasonGroup", 0).Trim());
            }
            finally
            {
                // The form and connection are released even when the assertion fails.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
