/*
 * Builds a fresh database with the classification type object and opens its screen. It adds two
 * types through scripted set and press commands, then searches for the first one in find mode.
 * Each command goes through the internal Commands.Run method, which is fetched once by reflection
 * and invoked with the form's unique ID and item IDs.
 */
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
    /// The ingredient classification type screen (menu DORBEFEN_IDTCTE) on a database of its own with 001's
    /// classification type object: its form is the object's (DORBEFEN_IgdClassType over @DORBEFEN_OICT), so two
    /// types typed in add mode are saved and find mode shows the first again.
    /// </summary>
    public class IngredientClassificationTypeScreenTests
    {
        [Fact]
        public void TypesAreAddedAndFoundAgain()
        {
            FreshDatabase.Make("sbo_test_igd_clstype_screen", "IngredientClassificationType");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTCTE").LoadForm();
            // Both types go through the same add-mode form; each press of button 1 submits the
            // code and description typed just before it.
            application.ActivateMenuItem("1282");
            foreach (var (code, desc) in new[] { ("T1", "Allergen class"), ("T2", "Additive class") })
            {
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodTbx", code } });
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "DscTbx", desc } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            }
            // Menu 1281 switches to find mode; the code T1 typed next is the search key.
            application.ActivateMenuItem("1281");
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodTbx", "T1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            // OK mode after the press means the search loaded a record, and its description shows
            // it is T1's, not T2's.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Allergen class", ((Gui.EditText)form.Items.Item("DscTbx").Specific).Value);
        }
    }
}
