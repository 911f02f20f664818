// The client's item groups screen (form type 63, opened from the client's menu): on the add-on's tab, unticking a box
// that inherits settings (expiry, batch queue, batch statuses) lets the user edit the group's own fields; ticking it
// makes them read-only.
using CylaLia.ProcessForce.Tests.API;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemGroupInheritBoxTests
    {
        [Fact]
        public void TheInheritBoxesLockAndFreeTheGroupsOwnFields()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_iginh", new[] { "OITB" });
            var user = new ClientUser();
            user.Do("menu", "11264");
            Form form = user.Form("63");
            user.Do("press", form.UniqueID, "DORBEFEN_Tab");
            string[] boxes = { "HierCbx", "HierQCbx", "HierSCbx" };
            string[] fields = { "ExpDateCbx", "wpexEdt", "btchQu", "GRBSCbx", "PFBSCbx" };

            foreach (string box in boxes)
                user.Do("set", form.UniqueID, box, "N");
            foreach (string field in fields)
                Assert.True(form.Items.Item(field).Enabled, field);

            foreach (string box in boxes)
                user.Do("set", form.UniqueID, box, "Y");
            foreach (string field in fields)
                Assert.False(form.Items.Item(field).Enabled, field);
        }
    }
}
