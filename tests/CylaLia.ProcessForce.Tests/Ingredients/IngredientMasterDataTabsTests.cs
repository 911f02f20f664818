// The ingredient master data screen (form DORBEFEN_IgdMasterData): its folders show their panes (the
// pane kept in udsTab, the matrix of the pane taking the form's row settings), and the category's link
// asks for the ingredient category screen (menu DORBEFEN_IDTIGC), refused by the stand-in licence
// server after it is asked.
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

namespace CylaLia.ProcessForce.Tests.Ingredients
{
    public class IngredientMasterDataTabsTests
    {
        [Fact]
        public void TheFoldersShowTheirPanesAndTheCategoryLinkAsksForTheCategory()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_igdmd", "Ingredients");
            // The category table is 001's IngredientsCategoryTable, whose namespace holds every table.
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "CREATE TABLE \"@DORBEFEN_OIGC\" (\"Code\" varchar(50), \"U_Code\" varchar(50))");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_IDTIGC\" FatherUID=\"4352\" String=\"Ingredient Category\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction)
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IgdMasterData").LoadForm();
            form.Items.Item("tabSpec").Click();
            Assert.Equal(3, form.PaneLevel);
            Assert.Equal("3", form.DataSources.UserDataSources.Item("udsTab").Value);
            Assert.Equal("mtxSpec", form.Settings.MatrixUID);
            form.Items.Item("tabCer").Click();
            Assert.Equal("mtxClass", form.Settings.MatrixUID);

            form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, "C1");
            form.Items.Item("lnkCat").Click();
            Assert.Equal(new[] { "DORBEFEN_IDTIGC" }, asked);
        }
    }
}
