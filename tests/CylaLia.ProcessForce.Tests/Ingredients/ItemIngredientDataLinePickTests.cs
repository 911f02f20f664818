// The item ingredient data screen's ingredients matrix (menu DORBEFEN_IDTIID): an ingredient picked from
// the code column's list (CFL_IGD) fills the clicked line, a new line opens after it, and OK saves it.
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
    public class ItemIngredientDataLinePickTests
    {
        [Fact]
        public void APickedIngredientFillsTheLineAndIsSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_iidpick", "Ingredients", "Ingredients.ItemMasterIngredientData");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The pick passes the ingredient's Code, 5; the line should receive its U_Code,
                // GLUTEN.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIMD\" (\"Code\", \"Name\", \"U_Code\", \"U_Desc\") VALUES ('5', '5', 'GLUTEN', 'Gluten')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIID").LoadForm();
                // Menu 1282 puts the screen in add mode before the header is filled.
                application.ActivateMenuItem("1282");
                form.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_ItemCode", 0, "BREAD");
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IID1");
                // Clears the ingredient lines and inserts one empty record, then loads the matrix
                // so that it shows this single row to pick into.
                lines.Clear();
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("mtxIgd").Specific).LoadFromDataSource();
                // Matrix row 1 is data source record 0, because the matrix counts its rows from 1.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "mtxIgd", "colIgdCode", "1", "5" } });
                Assert.Equal("GLUTEN", lines.GetValue("U_IgdCode", 0).Trim());
                // Filling the last line opens one new empty line after it, so the size goes from 1
                // to 2.
                Assert.Equal(2, lines.Size);

                // Button 1 in add mode saves the record.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                // Reads BREAD's saved lines that have a code, which leaves out the empty line
                // opened after the pick.
                rs.DoQuery("SELECT l.\"U_IgdCode\" FROM \"@DORBEFEN_IID1\" l JOIN \"@DORBEFEN_OIID\" h ON h.\"Code\" = l.\"Code\" WHERE h.\"U_ItemCode\" = 'BREAD' AND l.\"U_IgdCode\" <> ''");
                Assert.Equal("GLUTEN", rs.Fields.Item(0).Value.ToString().Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        // The header's template list (CFL_IgdTmpl) and revision list (CFL_REV, which opens the data selector over
        // the item's revisions) write the picked codes into the header.
        [Fact]
        public void ThePickedTemplateAndRevisionFillTheHeader()
        {
            // ItemDetails adds the tables that hold an item's revisions; the seed below adds
            // template 7 (BAKERY) and item details BREAD with revisions R1 and R2.
            Company company = FreshDatabase.Make("sbo_test_ingredients_iidhdr", "Ingredients", "Ingredients.ItemMasterIngredientData", "ItemDetails");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_OIGT\" (\"Code\", \"Name\", \"U_Code\") VALUES ('7', '7', 'BAKERY');" +
                    "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('BREAD', 'BREAD', 'BREAD');" +
                    "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\") VALUES ('BREAD', 1, 'R1'), ('BREAD', 2, 'R2')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIID").LoadForm();
                application.ActivateMenuItem("1282");
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIID");
                // The item code is set before the revision pick, so the selector can list BREAD's
                // revisions.
                header.SetValue("U_ItemCode", 0, "BREAD");
                // The pick passes the template's Code, 7, and the header receives its U_Code,
                // BAKERY.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tbxTmpl", "7" } });
                Assert.Equal("BAKERY", header.GetValue("U_IgdTmpl", 0).Trim());

                // On tbxRev the choose command opens the data selector; the argument x is not what
                // ends up in the header.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tbxRev", "x" } });
                // The selector is the active form once it has opened.
                Gui.Form selector = application.Forms.ActiveForm;
                // Grid row 1 is the second revision, R2, because the grid counts its rows from 0;
                // selectBtn then writes that revision into U_Revision.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                Assert.Equal("R2", header.GetValue("U_Revision", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
