using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials screen (menu DORBEFEN_2) behind the licence check: the item chosen for the bill gives it its
    /// name as description (item 9); the item chosen on a component line gives the line its name, its default revision,
    /// default warehouse, issue method as issue type and inventory unit.
    /// </summary>
    public class BillOfMaterialsItemPickTests
    {
        [Fact]
        public void ChosenItemsGiveTheBillAndTheLineTheirDetails()
        {
            const string database = "sbo_test_bom_itempick";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails", "Substitute");
            try
            {
                new CylaLia.ProcessForce.Database.Actions.CreateSubstituteIndicatorViews().Run();
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""DfltWH"", ""IssueMthd"", ""InvntryUom"") VALUES ('CAKE', 'Cake', '01', 'B', 'pc'), ('FLOUR', 'Flour', '02', 'M', 'kg');
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FLOUR', 'FLOUR', 'FLOUR');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"") VALUES ('FLOUR', 1, 'F0', 'N'), ('FLOUR', 2, 'F1', 'Y')");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });

                Do("choose", form.UniqueID, "7", "CAKE");
                Assert.Equal("Cake", ((Gui.EditText)form.Items.Item("9").Specific).Value);
                Do("rclick", form.UniqueID, "Items");
                Do("menu", "DORBEFEN_OBOMCode|Items|add", form.UniqueID);
                Do("choose", form.UniqueID, "Items", "col_1", "1", "FLOUR");

                var line = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
                Assert.Equal("Flour F1 02 M kg", string.Join(" ", new[] { "U_Description", "U_Revision", "U_WhsCode", "U_IssueType", "U_InventoryUoM" }.Select(f => line.GetValue(f, 0).Trim())));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
