/*
 * Seeds a template TPL1 with two property lines, adds a protocol PRC1 that picks it, and checks
 * with one join that the protocol's header and line tables hold both lines copied from the
 * template.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>The test protocol screen (menu DORBEFEN_51): the template picked gives the protocol its property lines, and the protocol is added with them.</summary>
    public class TestProtocolTemplateLinesTests
    {
        [Fact]
        public void APickedTemplateGivesTheProtocolItsPropertyLines()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_tpllines", "QualityControl.TestProtocol", "QualityControl.TestProtocolTemplate", "QualityControl.TestProtocolGroup");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OTPT"" (""Code"", ""Name"", ""U_TemplateCode"") VALUES ('1', '1', 'TPL1');
                    INSERT INTO ""@DORBEFEN_TPT1"" (""Code"", ""LineId"", ""U_Sequence"", ""U_PrpCode"", ""U_Expression"", ""U_UnitOfMeasure"") VALUES ('1', 1, 10, 'PH', 'BT', 'pH'), ('1', 2, 20, 'VISC', 'GT', 'cP')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_51");
                user.Do("menu", "1282", form);
                user.Do("set", form, "tprCodTbx", "PRC1");
                // Picking Code 1 chooses TPL1, which fills the protocol's lines before OK is
                // pressed.
                user.Do("choose", form, "tprTCdTbx", "1");
                user.Do("press", form, "1");

                // Each line gives one string, and the strings are ordered by LineId and joined by
                // " | ": the protocol code, the template code, then the template line's sequence,
                // property, expression and unit.
                Assert.Equal("PRC1 TPL1 10 PH BT pH | PRC1 TPL1 20 VISC GT cP", ClientUser.Rows(company, @"SELECT T0.""U_TestPrclCode"", T0.""U_TemplateCode"", T1.""U_Sequence"", T1.""U_PrpCode"", T1.""U_Expression"", T1.""U_UnitOfMeasure"" FROM ""@DORBEFEN_OTCL"" T0 JOIN ""@DORBEFEN_TCL2"" T1 ON T1.""Code"" = T0.""Code"" ORDER BY T1.""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
