using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test screen (menu DORBEFEN_OQCT): a partner picked in the relations screen of a test result line of a
    /// new test is added with the test once, under the line's number, and the relations screen shows it again after Find.
    /// </summary>
    public class QualityControlTestBusinessPartnerRelationsTests
    {
        [Fact]
        public void APartnerOfATestResultLineIsSavedOnceUnderTheLine()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_qctbprel", "QualityControl.QualityControlTest", "QualityControl.TestProtocol", "Configuration");
            ClientUser.Rows(company, @"INSERT INTO ""OCRD"" (""CardCode"", ""CardName"") VALUES ('C001', 'Acme Labs');
                INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"") VALUES ('1', '1', 'PRC1');
                INSERT INTO ""@DORBEFEN_TCL2"" (""Code"", ""LineId"", ""U_Sequence"", ""U_PrpCode"") VALUES ('1', 1, 10, 'PH')");
            var user = new ClientUser();
            string test = user.Open("DORBEFEN_OQCT");
            user.Do("choose", test, "TstPrNTbx", "1");
            foreach (bool found in new[] { false, true })
            {
                user.Do("rclick", test, "QctTsRMtx", "tstValCol", "1");
                user.Do("menu", "DORBEFEN_BusinessPartnerRel|DORBEFEN_QCTest|QctTsRMtx|1");
                if (found)
                    break;
                string relations = user.Application.Forms.ActiveForm.UniqueID;
                user.Do("choose", relations, "iprBPRel", "U_CardCode", "0", "C001");
                user.Do("press", relations, "1");
                user.Do("press", relations, "2");
                user.Do("press", test, "1");
                user.Do("menu", "1281", test);
                user.Do("set", test, "SeriesTbx", "1");
                user.Do("press", test, "1");
            }

            Assert.Equal("C001 1 1", ClientUser.Rows(company, "SELECT \"U_CardCode\", \"U_BaseLineNum\", \"U_LineNum\" FROM \"@DORBEFEN_QCT11\""));
            Assert.Equal("C001", (string)user.Application.Forms.ActiveForm.DataSources.DataTables.Item("BusinessPartnerRels").GetValue("U_CardCode", 0));
        }
    }
}
