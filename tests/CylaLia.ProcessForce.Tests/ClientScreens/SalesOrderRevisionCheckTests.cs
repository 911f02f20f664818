using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// The sales order (client form 139, menu 2050) with revision validation on (OADP.U_ValRevRDR = Y): a line with a
    /// revision its item does not have is refused, and with the item's revision (made by the item details) it is added; a revision
    /// typed before the line's item is taken out.
    /// </summary>
    public class SalesOrderRevisionCheckTests
    {
        [Fact]
        public void AWrongRevisionIsRefusedAndTheItemsRevisionIsAdded()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_sorev", new[] { "ORDR", "RDR1", "OADP" }, "ItemDetails");
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('C1', 'C'); INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01');" +
                "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('FG'); UPDATE \"OADP\" SET \"U_ValRevRDR\" = 'Y'");
            var details = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            details.U_ItemCode = "FG";
            details.Revisions.U_Code = "R1";
            details.Revisions.U_Status = CylaLia.ProcessForce.API.Enumerators.RevisionStatus.Active;
            Assert.True(details.Add() == 0, details.ErrorDescription);

            var user = new ClientUser();
            user.Do("menu", "2050");
            string order = user.Form("139").UniqueID;
            user.Do("set", order, "4", "C1");
            user.Do("rclick", order, "38");
            user.Do("menu", "1292");
            // A revision typed in the line before its item is taken out again (the cell typed has the focus).
            user.Do("cell", order, "38", "U_Revision", "1", "R1");
            string early = ((Gui.EditText)((Gui.Matrix)user.Form("139").Items.Item("38").Specific).GetCellSpecific("U_Revision", 1)).Value;
            foreach (var cell in new[] { new[] { "1", "FG" }, new[] { "11", "2" }, new[] { "24", "01" }, new[] { "25", "20300320" }, new[] { "U_Revision", "BAD" } })
                user.Do("cell", order, "38", cell[0], "1", cell[1]);
            user.Do("press", order, "1");
            string refused = ClientUser.Rows(company, "SELECT COUNT(*) FROM \"ORDR\"");
            user.Do("cell", order, "38", "U_Revision", "1", "R1");
            user.Do("press", order, "1");

            Assert.Equal(" | 0 | FG R1", early + " | " + refused + " | " + ClientUser.Rows(company, "SELECT \"ItemCode\", \"U_Revision\" FROM \"RDR1\""));
            company.Disconnect();
        }
    }
}
