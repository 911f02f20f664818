using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test screen (menu DORBEFEN_OQCT): the protocol picked gives the test its test property lines as test
    /// result lines, each with the default status of a new property line, and the test is added with them.
    /// </summary>
    public class QualityControlTestProtocolLinesTests
    {
        [Fact]
        public void APickedProtocolGivesTheTestItsPropertyLines()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_prclines", "QualityControl.QualityControlTest", "QualityControl.TestProtocol", "Configuration");
            try
            {
                ClientUser.Rows(company, @"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_DefaultPropertyTestStatus"" = 'T';
                    INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"") VALUES ('1', '1', 'PRC1');
                    INSERT INTO ""@DORBEFEN_TCL2"" (""Code"", ""LineId"", ""U_Sequence"", ""U_PrpCode"", ""U_Expression"", ""U_RangeValueFrom"", ""U_RangeValueTo"") VALUES ('1', 1, 10, 'PH', 'BT', 3, 5), ('1', 2, 20, 'VISC', 'LT', 100, 0)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_OQCT");
                user.Do("choose", form, "TstPrNTbx", "1");
                user.Do("press", form, "1");

                Assert.Equal("10 PH BT 3 5 T | 20 VISC LT 100 0 T", ClientUser.Rows(company, @"SELECT ""U_Sequence"", ""U_PrpCode"", ""U_Expression"", CAST(""U_RangeValueFrom"" AS INT), CAST(""U_RangeValueTo"" AS INT), ""U_PassFail"" FROM ""@DORBEFEN_QCT1"" ORDER BY ""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
