// The client's purchase order screen (form type 142), opened on a saved order: a right click on a line of its item matrix,
// with the order saved (OK mode), offers the add-on's "show MRP relation map" entry while the
// context menu is up, remembers the line for the click handler, and takes the entry away after.
using CylaLia.ProcessForce.Tests.API;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class PurchaseOrderRelationMapEntryTests
    {
        [Fact]
        public void ARightClickOnAnOrderLineOffersTheRelationMapAndRemembersTheLine()
        {
            // Purchase order 7 with two lines, opened on the client's screen.
            var rs = (SAPbobsCOM.Recordset)FreshDatabase.Make("sbo_test_clientscreens_poline").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OPOR\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (7, 7, 'V1')");
            rs.DoQuery("INSERT INTO \"POR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\") VALUES (7, 0, 'A', 1), (7, 1, 'B', 2)");
            var user = new ClientUser();
            Application application = user.Application;
            Form form = application.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, "", "7");
            bool offeredWhileUp = false;
            application.RightClickEvent += (ref ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction)
                    offeredWhileUp = application.Menus.Item("1280").SubMenus.Exists("shwMRLM");
            };

            // The user's right click on line 2 of the item matrix.
            user.Do("rclick", form.UniqueID, "38", "1", "2");

            Assert.True(offeredWhileUp);
            Assert.Equal(2, CylaLia.ProcessForce.UI.Events.SAP.PurchaseOrder.PurchaseOrderContextMenuInitializer.RowNo);
            // The user's next action closes the menu.
            user.Do("forms");
            Assert.False(application.Menus.Item("1280").SubMenus.Exists("shwMRLM"));
        }
    }
}
