// The item ingredient data screen (menu DORBEFEN_IDTIID, form DORBEFEN_ItmIgdData): its Calculate rolls the
// ingredient data of the components of the item's bill of materials up into the item, each component line
// weighted by its quantity per the bill's quantity and per the data's quantities.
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
    /// <summary>
    /// Checks the roll-up with one bill of materials and two components, so each expected value can
    /// be traced by hand from the seeded numbers.
    /// </summary>
    public class ItemIngredientDataCalculateTests
    {
        [Fact]
        public void CalculateRollsTheComponentsDataUp()
        {
            // Gets a new database, named by the first argument, with the tables of the listed
            // objects; the finally block disconnects the company even when an assertion fails.
            Company company = FreshDatabase.Make("sbo_test_ingredients_iid", "BillOfMaterials", "Ingredients.ItemMasterIngredientData");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Seeds bill B1 for CAKE with quantity 2 and lines FLOUR 1.5 and SUGAR 0.5;
                // FLOUR's data is for quantity 1 (GLUTEN 10, PROT 12, allergen GLU) and SUGAR's
                // for quantity 100 (SUCROSE 100, PROT 100).
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B1', 'CAKE', 'R1', 2);" +
                    "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Result\") VALUES ('B1', 1, 'FLOUR', 'R1', 1.5, 1.5), ('B1', 2, 'SUGAR', 'R1', 0.5, 0.5);" +
                    "INSERT INTO \"@DORBEFEN_OIID\" (\"Code\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('F', 'FLOUR', 'R1', 1), ('S', 'SUGAR', 'R1', 100);" +
                    "INSERT INTO \"@DORBEFEN_IID1\" (\"Code\", \"LineId\", \"U_IgdCode\", \"U_Value\") VALUES ('F', 1, 'GLUTEN', 10), ('S', 1, 'SUCROSE', 100);" +
                    "INSERT INTO \"@DORBEFEN_IID2\" (\"Code\", \"LineId\", \"U_NutCode\", \"U_Value\") VALUES ('F', 1, 'PROT', 12), ('S', 1, 'PROT', 100);" +
                    "INSERT INTO \"@DORBEFEN_IID3\" (\"Code\", \"LineId\", \"U_AlgCode\") VALUES ('F', 1, 'GLU')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                ConnectionHolder.Application = api.GetApplication();
                // The UI assembly is loaded before the events are registered, the same order every
                // test here keeps.
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIID").LoadForm();
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIID");
                // CAKE and R1 are the seeded bill's item and revision, and quantity 1 keeps the
                // header from scaling the results.
                header.SetValue("U_ItemCode", 0, "CAKE");
                header.SetValue("U_Revision", 0, "R1");
                header.SetValue("U_Quantity", 0, "1");
                form.Items.Item("btnCalc").Click();

                Gui.DBDataSource ingredients = form.DataSources.DBDataSources.Item("@DORBEFEN_IID1");
                Gui.DBDataSource nutrients = form.DataSources.DBDataSources.Item("@DORBEFEN_IID2");
                // Each ingredient code gets one line with no blank line after it: GLUTEN is 10 ×
                // 1.5/2 ÷ 1 = 7.5 and SUCROSE is 100 × 0.5/2 ÷ 100 = 0.25.
                Assert.Equal(2, ingredients.Size);
                Assert.Equal("GLUTEN", ingredients.GetValue("U_IgdCode", 0).Trim());
                // Parsed with the invariant culture so the expected decimals don't depend on the
                // machine's separator.
                Assert.Equal(7.5, double.Parse(ingredients.GetValue("U_Value", 0), System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal(0.25, double.Parse(ingredients.GetValue("U_Value", 1), System.Globalization.CultureInfo.InvariantCulture));
                // PROT from both components is summed into a single line: 12 × 0.75 + 100 × 0.25 ÷
                // 100 = 9 + 0.25 = 9.25.
                Assert.Equal(1, nutrients.Size);
                Assert.Equal(9.25, double.Parse(nutrients.GetValue("U_Value", 0), System.Globalization.CultureInfo.InvariantCulture));
                // The allergen is copied by its code alone, so FLOUR's GLU ends up on the item.
                Assert.Equal("GLU", form.DataSources.DBDataSources.Item("@DORBEFEN_IID3").GetValue("U_AlgCode", 0).Trim());
                form.Close();
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
