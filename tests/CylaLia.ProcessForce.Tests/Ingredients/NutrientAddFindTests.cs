using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Ingredients
{
    /// <summary>
    /// The nutrient screen (menu DORBEFEN_IDTNUT) on a database of its own with 001's nutrient object: a
    /// nutrient added there with its code, description and unit is stored and found again by its code.
    /// </summary>
    public class NutrientAddFindTests
    {
        [Fact]
        public void ANutrientAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_forms_nutrient", "NutrientMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTNUT").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "VITC";
            ((Gui.EditText)form.Items.Item("DescTbx").Specific).Value = "Vitamin C";
            ((Gui.EditText)form.Items.Item("UoMTbx").Specific).Value = "mg";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "VITC";
            form.Items.Item("1").Click();

            // The category list the screen loads on open reads 001's ingredient category table, which a
            // database of the nutrient object alone does not hold: only the add and load must not fail.
            Assert.DoesNotContain(messages, m => m.Contains("AddError") || m.Contains("LoadError"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Vitamin C mg", form.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").GetValue("U_Desc", 0).Trim()
                + " " + form.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").GetValue("U_UoM", 0).Trim());
        }
    }
}
