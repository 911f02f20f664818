using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>The item details screen (menu DORBEFEN_1): a revision added on a found record is saved with the status chosen in its status column, also when a planning
    /// field is changed after it, and under its item.</summary>
    public class ItemDetailsRevisionStatusTests
    {
        [Fact]
        public void ANewRevisionIsSavedWithTheStatusChosenBeforeAPlanningChange()
        {
            Company company = FreshDatabase.Make("sbo_test_itemdetails_revsts", "ItemDetails");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG1', 'FG1', 'FG1');" +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_Code\", \"U_Status\", \"U_Default\", \"U_ParentItemCode\") VALUES ('FG1', 1, 1, 'code00', 'ACT', 'Y', 'FG1')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_1");
            user.Do("menu", "1281");
            user.Do("set", form, "idtItCTbx", "FG1");
            user.Do("press", form, "1");
            user.Do("rclick", form, "idtRevMtx", "revCodCol", "1");
            user.Do("menu", "1292");
            user.Do("cell", form, "idtRevMtx", "revCodCol", "2", "R2");
            user.Do("cell", form, "idtRevMtx", "revStsCol", "2", "ENG");
            user.Do("set", form, "pldplmcbx", "M");
            user.Do("press", form, "1");

            Assert.Equal("code00 ACT FG1 | R2 ENG FG1", ClientUser.Rows(company, "SELECT \"U_Code\", \"U_Status\", \"U_ParentItemCode\" FROM \"@DORBEFEN_IDT1\" WHERE \"Code\" = 'FG1' ORDER BY \"LineId\""));
            company.Disconnect();
        }
    }
}
