/*
 * The test seeds orders 1 and 2, numbered 11 and 12, and a relation with order 1 as parent and
 * order 2 as child. A ClientUser finds order 11, presses advRelBtn and checks the DORBEFEN_MORRel
 * screen it opens.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order screen's Relations button (advRelBtn) on a found order: the relations screen shows the
    /// order's relation and names the order it was opened for.
    /// </summary>
    public class ManufacturingOrderRelationsButtonTests
    {
        [Fact]
        public void TheRelationsScreenShowsTheOrdersRelationsAndNamesTheOrder()
        {
            Company company = FreshDatabase.Make("sbo_test_mo_relbtn", "ManufacturingOrder", "ManufacturingRelations");
            ClientUser.Rows(company,
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 11, 'FG1', 10, 'RL'), (2, 12, 'FG2', 5, 'RL');" +
                "INSERT INTO \"@DORBEFEN_OMAR\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Quantity\", \"U_ParentDocEntry\", \"U_ChildDocEntry\", \"U_ChildType\") VALUES ('1', '1', 'FG2', 5, 1, 2, 'HR')");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_6");
            user.Do("menu", "1281");
            // The order is found by its number 11 typed into field 5, not by its DocEntry 1.
            user.Do("set", order, "5", "11");
            user.Do("press", order, "1");
            user.Do("press", order, "advRelBtn");

            Gui.Form relations = user.Form("DORBEFEN_MORRel");
            Assert.EndsWith(" 11", ((Gui.StaticText)relations.Items.Item("curntLbl").Specific).Caption);
            // The child is stored by DocEntry 2 but listed by its number 12. Likewise the label
            // ends with number 11 rather than DocEntry 1.
            Assert.Equal("12", relations.DataSources.DataTables.Item("Data").GetValue("ChildNumber", 0).ToString());
            company.Disconnect();
        }
    }
}
