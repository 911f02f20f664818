// The client's item master data screen (form type 150): on load its handler adds the add-on's controls
// (form update file) and the costing folder; ticking "requirements" then ticks "shortages" too.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemMasterDataShortageTests
    {
        [Fact]
        public void TickingRequirementsTicksShortages()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_imd", new[] { "OITM" });
            var user = new ClientUser();
            Gui.Application application = user.Application;
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            user.Do("menu", "3073");
            Gui.Form form = user.Form("150");
            // The costing folder opens the pane of the add-on's costing controls.
            Assert.Equal(10001, ((Gui.Folder)form.Items.Item("CostTab").Specific).Pane);

            // The user ticks "requirements".
            user.Do("set", form.UniqueID, "preqts", "Y");

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.True(((Gui.CheckBox)form.Items.Item("shtrcts").Specific).Checked);
        }
    }
}
