// The add-on's MRP selection criteria screen (menu DORBEFEN_MrpSelCrit): the item and vendor range boxes'
// lists (CFL_ItemFrom/To, CFL_VendorFrom/To) put the picked codes into the criteria OK reads.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    /// <summary>
    /// Picks codes through the criteria screen's lists and checks the user data sources they land
    /// in.
    /// </summary>
    public class MrpSelectionCriteriaPickTests
    {
        [Fact]
        public void ThePickedItemAndVendorBecomeTheRangeCriteria()
        {
            // Only the scenario part is set up. Item MRP-A and vendor V-Z (CardType S) go straight
            // into the client's tables for the lists to find.
            Company company = FreshDatabase.Make("sbo_test_sapmrp_mrpsel", "Scenario");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('MRP-A', 'First item')");
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V-Z', 'Vendor', 'S')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // The non-public static Commands.Run is fetched once and used for both picks.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MrpSelCrit").LoadForm();
                // Each choose names the form, the range box and the picked code: MRP-A into
                // ItemFrom, then V-Z into VendorTo.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItemFrom", "MRP-A" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "VendorTo", "V-Z" } });

                // The picked codes are read back from the user data sources that bear the boxes'
                // names.
                Assert.Equal("MRP-A", form.DataSources.UserDataSources.Item("ItemFrom").ValueEx);
                Assert.Equal("V-Z", form.DataSources.UserDataSources.Item("VendorTo").ValueEx);
            }
            finally
            {
                // Only the company is disconnected here; the criteria form is not closed.
                company.Disconnect();
            }
        }
    }
}
