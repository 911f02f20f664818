using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The operation screen's resource property grid: a line added by its right-click takes a condition type of its
    /// field's values in the grid's condition combo, and the update saves it.
    /// </summary>
    public class OperationResourcePropertyConditionTests
    {
        [Fact]
        public void AResourcePropertyLineTakesAConditionType()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rprcond", "Operations");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\") VALUES ('1', '1', 'OP1')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_14");
            var screen = user.Application.Forms.Item(form);
            try
            {
                user.Do("menu", "1281", form);
                user.Do("set", form, "oprCodBox", "OP1");
                user.Do("press", form, "1");
                user.Do("press", form, "resParTab");
                user.Do("rclick", form, "respeopGrd");
                user.Do("menu", "OPResPropAdd|" + form + "|-1");
                user.Do("cell", form, "respeopGrd", "U_PrpConType", "0", "GT");
                user.Do("press", form, "1");
                Assert.Equal("GT", ClientUser.Rows(company, "SELECT \"U_PrpConType\" FROM \"@DORBEFEN_OPR3\""));
            }
            finally
            {
                screen.Close();
                company.Disconnect();
            }
        }
    }
}
