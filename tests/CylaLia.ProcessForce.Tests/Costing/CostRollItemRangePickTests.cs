// The cost roll-up and roll-over screens' item range boxes with their lists (CFL_FromItemCode, CFL_ToItemCode): the
// items picked become the range the screen runs over.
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

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// Runs the roll-up and roll-over screens' range pick, once per menu, each on a fresh database.
    /// </summary>
    public class CostRollItemRangePickTests
    {
        [Theory]
        [InlineData("DORBEFEN_CRUP")]
        [InlineData("DORBEFEN_CROV")]
        public void ThePickedItemsBecomeTheRange(string menu)
        {
            // "DORBEFEN_" is nine characters long. So DORBEFEN_CRUP gives the database
            // sbo_test_costing_crup, and DORBEFEN_CROV gives sbo_test_costing_crov.
            Company company = FreshDatabase.Make("sbo_test_costing_" + menu.Substring(9).ToLowerInvariant(), "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting", "ItemDetails", "Configuration");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // These are the two items the lists pick as the ends of the range.
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('A-1', 'First'), ('Z-9', 'Last')");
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
                // Commands.Run is not public, so it is found by reflection. It takes the
                // application, a command name and that command's arguments.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // choose picks A-1 from the from-item box's list, as the user would.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "FrItmTbx", "A-1" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ToItmTbx", "Z-9" } });

                // The picks land in the form's user data sources FrItm and ToItm.
                Assert.Equal("A-1", form.DataSources.UserDataSources.Item("FrItm").ValueEx);
                Assert.Equal("Z-9", form.DataSources.UserDataSources.Item("ToItm").ValueEx);
            }
            finally
            {
                // The form is closed before disconnecting, even when an assertion fails.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
