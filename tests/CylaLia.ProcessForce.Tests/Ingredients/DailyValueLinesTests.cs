// The ingredient daily values screen (menu DORBEFEN_IDTIDV), opened behind the licence check: the
// nutrient chosen in a line's list becomes the line's ingredient (its code and unit), and the
// line's link opens the nutrients screen (whose menu entry passes the licence check first, which
// the stand-in licence server refuses).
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
    public class DailyValueLinesTests
    {
        /// <summary>
        /// Calls the internal static Run of SAPbouiCOM.Commands by reflection, passing the verb and
        /// its words as a list. It drives actions such as choose and link that the test has no
        /// public call for.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void AChosenNutrientBecomesTheLinesIngredientAndItsLinkOpensTheNutrients()
        {
            // The Company returned here is the one the finally block disconnects, even when an
            // assert fails.
            Company company = FreshDatabase.Make("sbo_test_ingredients_igddv", "Ingredients", "NutrientMasterData");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Code N1 is what the choose below passes; its U_Code and U_UoM are the values the
                // line must take.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ONUT\" (\"Code\", \"Name\", \"U_Code\", \"U_UoM\") VALUES ('N1', 'N1', 'VITC', 'mg')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIDV").LoadForm();
                // Menu 1282 puts the form in add mode; AddRow(1, -1) then appends one matrix row,
                // which becomes row 1 for the choose below.
                application.ActivateMenuItem("1282");
                ((Gui.Matrix)form.Items.Item("mtxIdg").Specific).AddRow(1, -1);

                Act(application, "choose", form.UniqueID, "mtxIdg", "colIgdCode", "1", "N1");
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IDV1");
                // Both fields are trimmed before joining, so padded data source values still
                // compare as VITC mg.
                Assert.Equal("VITC mg", lines.GetValue("U_IdgCode", 0).Trim() + " " + lines.GetValue("U_Uom", 0).Trim());

                // Adds the nutrients menu entry under menu 4352 so its menu event can be raised
                // and counted.
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_IDTNUT\" FatherUID=\"4352\" String=\"Nutrients\"/></action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                int asked = 0;
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    // bubble stays true so the event goes on to the other handlers; only
                    // before-action events for the nutrients entry are counted.
                    bubble = true;
                    if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_IDTNUT")
                        asked++;
                };
                Act(application, "link", form.UniqueID, "mtxIdg", "colIgdCode", "1");
                // Exactly one count means the link raised the nutrients menu once.
                Assert.Equal(1, asked);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
