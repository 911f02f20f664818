using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test screen (menu DORBEFEN_OQCT) with multiple test results enabled, on a test whose lines were saved
    /// through the screen: the results recorded for the second line are kept for it, and their average becomes its
    /// tested value alone.
    /// </summary>
    public class MultipleTestResultsLineTests
    {
        [Fact]
        public void ResultsRecordedForALineSavedOnTheScreenAreKeptForThatLine()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_multiline", "QualityControl.QualityControlTest", "QualityControl.TestProtocol", "QualityControl.TestProperty", "Configuration");
            try
            {
                // An untested line keeps the default property test status T; the protocol's PH
                // line ranges from 3 to 5 and its VISC line from 40 to 60.
                ClientUser.Rows(company, @"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableMultiTestRes"" = 'Y', ""U_DefaultPropertyTestStatus"" = 'T';
                    INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"") VALUES ('1', '1', 'PRC1');
                    INSERT INTO ""@DORBEFEN_TCL2"" (""Code"", ""LineId"", ""U_Sequence"", ""U_PrpCode"", ""U_Expression"", ""U_RangeValueFrom"", ""U_RangeValueTo"") VALUES ('1', 1, 10, 'PH', 'BT', 3, 5), ('1', 2, 20, 'VISC', 'BT', 40, 60)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_OQCT");
                user.Do("choose", form, "TstPrNTbx", "1");
                user.Do("set", form, "RmkTbx", "Multi 2");
                user.Do("press", form, "1");
                user.Do("menu", "1281", form);
                user.Do("set", form, "RmkTbx", "Multi 2");
                user.Do("press", form, "1");
                user.Do("key", form, "QctTsRMtx", "tstValCol", "2", "9", "ctrl");
                user.Do("cell", "DORBEFEN_QCTMulTsRs", "DataMtx", "Value", "1", "50");
                user.Do("cell", "DORBEFEN_QCTMulTsRs", "DataMtx", "InsCode", "1", "INS1");
                user.Do("set", "DORBEFEN_QCTMulTsRs", "AverageCbx", "Y");
                user.Do("press", "DORBEFEN_QCTMulTsRs", "1");
                user.Do("press", form, "1");

                Assert.Equal("2 T 50", ClientUser.Rows(company, @"SELECT ""U_TestLineNo"", ""U_TestType"", CAST(""U_TestedValue"" AS INT) FROM ""@DORBEFEN_QCT9"""));
                Assert.Equal("1 0 T | 2 50 P", ClientUser.Rows(company, @"SELECT ""U_LineNum"", CAST(""U_TestedValue"" AS INT), ""U_PassFail"" FROM ""@DORBEFEN_QCT1"" ORDER BY ""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
