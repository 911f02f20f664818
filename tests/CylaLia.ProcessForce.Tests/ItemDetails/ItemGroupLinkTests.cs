// The item group and item phrase screens' item handlers: the link of the record's group code asks for
// the group screen's menu entry (which passes the licence check first, refused by the stand-in licence
// server).
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// Two link tests share Open and the asked counter. A third test picks a group from the item
    /// phrase screen's list.
    /// </summary>
    public class ItemGroupLinkTests
    {
        /// <summary>
        /// Counts before-action menu events for the group screen's menu id. Open resets it, and the
        /// link tests read it.
        /// </summary>
        private static int asked;

        private static Gui.Form Open(string database, string formMenu, string groupMenu, params string[] tables)
        {
            FreshDatabase.Make(database, tables);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Adds a menu entry with the group menu's id so that asking for it raises a menu event
            // that can be counted.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"" + groupMenu + "\" FatherUID=\"4352\" String=\"Groups\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            asked = 0;
            // Only the before-action event of that menu id is counted; bubble stays true.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == groupMenu)
                    asked++;
            };
            // The screen under test is opened through its own menu entry.
            return FormDispatcher.Dispatch(formMenu).LoadForm();
        }

        [Fact]
        public void TheItemGroupsGroupLinkAsksForTheGroupScreen()
        {
            // The item group screen is DORBEFEN_37 and its group menu is DORBEFEN_38. The group
            // code G1 is set on the header data source before the link click.
            Gui.Form form = Open("sbo_test_itemdetails_igrlnk", "DORBEFEN_37", "DORBEFEN_38", "ItemGroup");
            form.DataSources.DBDataSources.Item("@DORBEFEN_OIGR").SetValue("U_GGrpCode", 0, "G1");
            form.Items.Item("grpCodLnk").Click();
            // The click must ask for the group menu exactly once.
            Assert.Equal(1, asked);
        }

        [Fact]
        public void TheItemPhrasesGroupLinkAsksForTheGroupScreen()
        {
            // The item phrase screen is DORBEFEN_35 and its group menu is DORBEFEN_36; the group
            // code sits in U_GrpCode of @DORBEFEN_OIPH.
            Gui.Form form = Open("sbo_test_itemdetails_iphlnk", "DORBEFEN_35", "DORBEFEN_36", "ItemPhrases");
            form.DataSources.DBDataSources.Item("@DORBEFEN_OIPH").SetValue("U_GrpCode", 0, "G1");
            form.Items.Item("grpCodLnk").Click();
            Assert.Equal(1, asked);
        }

        // The item phrase's group box list (CFL_1, over the phrase groups) makes the picked group the phrase's.
        [Fact]
        public void ThePickedGroupBecomesThePhrasesGroup()
        {
            ((SAPbobsCOM.Recordset)FreshDatabase.Make("sbo_test_itemdetails_iphgrp", "ItemPhrases", "ItemPhrasesGroup").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset))
                .DoQuery("INSERT INTO \"@DORBEFEN_ItemPhGrp\" (\"Code\", \"Name\", \"U_GrpCode\") VALUES ('6', '6', 'SAFETY')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // This test opens the phrase screen directly, after the same connect and registration
            // steps that Open performs.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_35").LoadForm();
            // Choose on GrpCodBox with Code 6, the SAFETY group inserted above.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { ConnectionHolder.Application, "choose", new System.Collections.Generic.List<string> { form.UniqueID, "GrpCodBox", "6" } });
            // The phrase's group code takes the picked group's U_GrpCode, SAFETY, not its Code.
            Assert.Equal("SAFETY", form.DataSources.DBDataSources.Item("@DORBEFEN_OIPH").GetValue("U_GrpCode", 0).Trim());
        }
    }
}
