using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials screen (menu DORBEFEN_2) behind the licence check: a double click on its button 14 asks for
    /// the technology screen's menu entry, the link of a line's column col_3 for the item details screen's; each passes
    /// its licence check first, which the stand-in licence server refuses, and the bill stays as it was.
    /// </summary>
    public class BillOfMaterialsTechnologyAndItemDetailsOpeningTests
    {
        [Fact]
        public void ButtonFourteenAndALinesItemDetailsLinkAskForTheirScreens()
        {
            const string database = "sbo_test_bom_techitemdetails";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            try
            {
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('FLOUR', 'Flour')");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_81\" FatherUID=\"4352\" String=\"Technology\"/>" +
                    "<Menu UniqueID=\"DORBEFEN_1\" FatherUID=\"4352\" String=\"Item Details\"/></action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });
                Do("rclick", form.UniqueID, "Items");
                Do("menu", "DORBEFEN_OBOMCode|Items|add", form.UniqueID);
                Do("choose", form.UniqueID, "Items", "col_1", "1", "FLOUR");

                PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
                var log = new System.IO.StringWriter();
                output.SetValue(null, log);
                Do("dclick", form.UniqueID, "14");
                Do("link", form.UniqueID, "Items", "col_3", "1");
                output.SetValue(null, Console.Out);

                Assert.Contains("REFUSED: MENU DORBEFEN_81", log.ToString());
                Assert.Contains("REFUSED: MENU DORBEFEN_1", log.ToString());
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
                Assert.Equal("FLOUR", form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1").GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
