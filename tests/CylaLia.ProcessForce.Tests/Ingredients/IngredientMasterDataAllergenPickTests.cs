// The ingredient master data screen's allergens matrix (form DORBEFEN_IgdMasterData): allergens picked
// from the code column's list (CFL_AlgCode) fill the clicked line and the lines after it.
using System.Collections.Generic;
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
    /// Three picks go through the choose command on the same master data form, each on a database
    /// with only the tables it needs. They differ in whether the target is an empty line, a filled
    /// line or a header box.
    /// </summary>
    public class IngredientMasterDataAllergenPickTests
    {
        [Fact]
        public void APickedAllergenFillsTheClickedLine()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_imdalg", "Ingredients", "Allergens");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The row's Code, 2, is what the choose passes; its U_Code, NUTS, is the value the
                // line must take.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OALG\" (\"Code\", \"Name\", \"U_Code\", \"U_Name\") VALUES ('2', '2', 'NUTS', 'Nuts')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IgdMasterData").LoadForm();
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IMD1");
                // Clearing and inserting one record, then reloading the matrix, leaves exactly one
                // empty line, so row 1 of the matrix is record 0 of the data source.
                lines.Clear();
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("mtxAlg").Specific).LoadFromDataSource();
                // The arguments are the form, the matrix, the column, the one-based row and the
                // picked Code.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "mtxAlg", "colAlgCode", "1", "2" } });

                Assert.Equal("NUTS", lines.GetValue("U_AlgCode", 0).Trim());
                // The pick adds a record after the filled one: the one inserted record becomes
                // two.
                Assert.Equal(2, lines.Size);
            }
            finally
            {
                // Disconnecting in finally closes the Company even when an assert fails.
                company.Disconnect();
            }
        }

        // A classification picked from the code column's list (CFL_ClassCode) on a line that holds one replaces that line's code.
        [Fact]
        public void AClassPickedOnAFilledLineReplacesItsCode()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_imdclsrep", "Ingredients", "IngredientClassification");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_OICS\" (\"Code\", \"Name\", \"U_Code\") VALUES ('CLS1', 'CLS1', 'CLS1'), ('CLS2', 'CLS2', 'CLS2')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IgdMasterData").LoadForm();
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IMD2");
                lines.Clear();
                lines.InsertRecord(0);
                // Prefilling CLS1 makes the line a filled one before the pick.
                lines.SetValue("U_ClassCode", 0, "CLS1");
                ((Gui.Matrix)form.Items.Item("mtxClass").Specific).LoadFromDataSource();
                // Here the column is addressed as U_ClassCode, the field name, and the choose
                // passes CLS2's Code.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "mtxClass", "U_ClassCode", "1", "CLS2" } });

                Assert.Equal("CLS2", lines.GetValue("U_ClassCode", 0).Trim());
                // Unlike the empty-line pick above, replacing a filled line's code adds no record,
                // so the size stays at 1.
                Assert.Equal(1, lines.Size);
            }
            finally
            {
                company.Disconnect();
            }
        }

        // The category box's list (CFL_IgdCategory, over 001's categories object) makes the picked category the ingredient's.
        [Fact]
        public void APickedCategoryBecomesTheIngredientsCategory()
        {
            // The three statements below run in one DoQuery. They create the categories table, add
            // the OUDO row that registers DORBEFEN_IdgCategory over that table (named without its
            // @ prefix), and insert one category whose Code 3 the pick passes.
            Company company = FreshDatabase.Make("sbo_test_ingredients_imdcat", "Ingredients");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "CREATE TABLE \"@DORBEFEN_OIGC\" (\"Code\" varchar(50), \"Name\" varchar(100), \"U_Code\" varchar(50), \"U_Name\" varchar(100));" +
                    "INSERT INTO \"OUDO\" (\"Code\", \"TableName\", \"TYPE\") VALUES ('DORBEFEN_IdgCategory', 'DORBEFEN_OIGC', '1');" +
                    "INSERT INTO \"@DORBEFEN_OIGC\" VALUES ('3', '3', 'SPICE', 'Spices')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IgdMasterData").LoadForm();
                // A plain box takes only the form, the item and the picked Code, with no column or
                // row.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tbxCat", "3" } });

                // The header source stores the category's U_Code, SPICE, not the Code 3 that was
                // chosen.
                Assert.Equal("SPICE", form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").GetValue("U_Category", 0).Trim());
            }
            finally
            {
                // Disconnected in finally, like the other two tests.
                company.Disconnect();
            }
        }
    }
}
