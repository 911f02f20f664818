/*
 * Seeds a template with two property lines straight into the tables, finds it on the screen, and
 * checks that each line's stored expression code is the selected value in its row's expression
 * combo.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The test protocol template screen (menu DORBEFEN_60): a template found there shows each property line's
    /// expression in the line's expression combo.
    /// </summary>
    public class TestProtocolTemplateExpressionTests
    {
        [Fact]
        public void AFoundTemplateShowsItsLinesExpressions()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tpt_expression", "QualityControl.TestProtocolTemplate");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OTPT\" (\"Code\", \"Name\", \"U_TemplateCode\") VALUES ('1', '1', 'PHT');" +
                "INSERT INTO \"@DORBEFEN_TPT1\" (\"Code\", \"LineId\", \"U_PrpCode\", \"U_Expression\", \"U_RangeValueFrom\", \"U_RangeValueTo\") " +
                "VALUES ('1', 1, 'PH', 'BT', 5, 7), ('1', 2, 'TEMP', 'GE', 20, 0)");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_60");
            user.Do("menu", "1281");
            user.Do("set", form, "tmpCodTbx", "PHT");
            user.Do("press", form, "1");

            // Matrix rows are counted from 1, so cell 1 is expected to show LineId 1 and cell 2
            // LineId 2.
            Gui.Column expression = ((Gui.Matrix)user.Form("DORBEFEN_TestTempl").Items.Item("tptPrpMtx").Specific).Columns.Item("prpExpCol");
            Assert.Equal("BT", ((Gui.ComboBox)expression.Cells.Item(1).Specific).Selected.Value);
            Assert.Equal("GE", ((Gui.ComboBox)expression.Cells.Item(2).Specific).Selected.Value);
            user.Form("DORBEFEN_TestTempl").Close();
        }
    }
}
