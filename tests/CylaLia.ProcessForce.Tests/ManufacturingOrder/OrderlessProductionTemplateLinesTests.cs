using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The orderless production template screen (menu DORBEFEN_OlProdTepl): the item typed on a line the user added
    /// stays when the line's bill of materials is picked (the screen reloads the template from the form then).
    /// </summary>
    public class OrderlessProductionTemplateLinesTests
    {
        [Fact]
        public void TheTypedItemStaysWhenTheLinesBillIsPicked()
        {
            Company company = FreshDatabase.Make("sbo_test_oprt_itembill", "OrderlessProductionTemplate", "BillOfMaterials");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('1', '1', 'FG1')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_OlProdTepl");
            user.Do("menu", "1282");
            user.Do("set", form, "codeEdt", "OPT1");
            user.Do("rclick", form, "Lines");
            user.Do("menu", "1292");
            user.Do("cell", form, "Lines", "itmCol", "1", "FG1");
            user.Do("choose", form, "Lines", "pcode", "1", "1");
            user.Do("press", form, "1");

            Assert.Equal("OPT1 FG1 1", ClientUser.Rows(company, "SELECT \"Code\", \"U_ItemCode\", \"U_BomCode\" FROM \"@DORBEFEN_PRT1\""));
            user.Form("DORBEFEN_OlProdTepl").Close();
        }
    }
}
