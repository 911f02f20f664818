// The client's item groups screen (form type 63, opened from the client's menu): on the add-on's tab, unticking the box
// that inherits the expiry settings lets the user edit the group's own expiry fields; ticking it makes them read-only.
using CylaLia.ProcessForce.Tests.API;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemGroupInheritBoxTests
    {
        [Fact]
        public void TheInheritBoxLocksAndFreesTheOwnExpiryFields()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_iginh", new[] { "OITB" });
            var user = new ClientUser();
            user.Do("menu", "11264");
            Form form = user.Form("63");
            user.Do("press", form.UniqueID, "DORBEFEN_Tab");

            user.Do("set", form.UniqueID, "HierCbx", "N");
            Assert.True(form.Items.Item("ExpDateCbx").Enabled);
            Assert.True(form.Items.Item("wpexEdt").Enabled);

            user.Do("set", form.UniqueID, "HierCbx", "Y");
            Assert.False(form.Items.Item("ExpDateCbx").Enabled);
            Assert.False(form.Items.Item("wpexEdt").Enabled);
        }
    }
}
