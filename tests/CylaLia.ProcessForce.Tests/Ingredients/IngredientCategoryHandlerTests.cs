using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Ingredients
{
    /// <summary>
    /// The ingredient categories screen (menu DORBEFEN_IDTIGC, form DORBEFEN_IdgCategory): behind the licence
    /// check it opens with its item event handler registered for its form type, whose form load takes the
    /// screen's base size.
    /// </summary>
    public class IngredientCategoryHandlerTests
    {
        [Fact]
        public void TheScreenOpensWithItsItemEventHandler()
        {
            // The categories' table (001's IngredientsCategoryTable, in the tables' root namespace with every other
            // table) with the columns the screen's data source reads.
            Company company = FreshDatabase.Make("sbo_test_ingredients_igc", "IngredientClassification");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "CREATE TABLE \"@DORBEFEN_OIGC\" (\"Code\" varchar(50), \"Name\" varchar(100), \"U_Code\" varchar(50), \"U_Name\" varchar(100))");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIGC").LoadForm();

            Assert.Equal("DORBEFEN_IdgCategory", form.TypeEx);
            Assert.Equal("IngredientCategoryEventHandler", ItemEventRegister.GetProperEvent("DORBEFEN_IdgCategory").GetType().Name);
            form.Close();
            company.Disconnect();
        }
    }
}
