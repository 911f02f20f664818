// The global menu's preferred vendors restore (DORBEFEN_RestPVR, PreferredVendorSynchronizer): an item whose client
// preferred vendors (ITM2) were lost gets back those the add-on's preferred vendor records keep.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// Runs the restore on a fresh database through the global menu and checks the item's vendors
    /// and warehouse data afterwards.
    /// </summary>
    public class PreferredVendorRestoreTests
    {
        [Fact]
        public void RestorePreferredVendorsAnsweredYesGivesTheItemBackTheVendorsOfItsRecord()
        {
            // The Company returned here is connected, and the finally block disconnects it even
            // when an assert fails.
            Company company = FreshDatabase.Make("sbo_test_tools_restore", "PreferredVendors");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Item PV keeps only V1 in ITM2, while its preferred vendor record lists V1, V2
                // and V3, so a working restore must add V2 and V3. The OITW row with 5 on hand is
                // there to show the restore leaves warehouse data alone.
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('PV', 'P'); " +
                    "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\") VALUES ('PV', '01', 5); " +
                    "INSERT INTO \"ITM2\" (\"ItemCode\", \"VendorCode\") VALUES ('PV', 'V1'); " +
                    "INSERT INTO \"@DORBEFEN_OPVR\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('1', '1', 'PV'); " +
                    "INSERT INTO \"@DORBEFEN_PVR1\" (\"Code\", \"LineId\", \"U_VendorCode\") VALUES ('1', 1, 'V1'), ('1', 2, 'V2'), ('1', 3, 'V3')");
                Gui.Application application = GlobalMenuHandlerTests.Start("DORBEFEN_RestPVR");
                // The UI client's non-public Dispatch queues the reply to the restore's
                // confirmation before the menu is activated; the test's name reads this reply as
                // Yes.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetMethod("Dispatch", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { "answer 1" });
                application.ActivateMenuItem("DORBEFEN_RestPVR");

                var vendors = new List<string>();
                // Ordering by VendorCode makes the list comparable to a fixed array whatever order
                // the rows were written in.
                for (rs.DoQuery("SELECT \"VendorCode\" FROM \"ITM2\" WHERE \"ItemCode\" = 'PV' ORDER BY \"VendorCode\""); !rs.EoF; rs.MoveNext())
                    vendors.Add(rs.Fields.Item(0).Value.ToString());
                // V1 must appear once, not twice, next to the two restored vendors.
                Assert.Equal(new[] { "V1", "V2", "V3" }, vendors);
                rs.DoQuery("SELECT \"WhsCode\" FROM \"OITW\" WHERE \"ItemCode\" = 'PV'");
                // The item's warehouse row is still 01 after the restore.
                Assert.Equal("01", rs.Fields.Item(0).Value.ToString());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
