/*
 * Adds two templates whose valid-from dates are one day apart, then finds by the later date alone
 * and expects that template to load, not the earlier one.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>The test protocol template screen (menu DORBEFEN_60): a Find with a date typed finds the template valid from that date.</summary>
    public class TestProtocolTemplateDateFindTests
    {
        [Fact]
        public void AFindByATypedDateFindsTheTemplateOfThatDate()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tpt_datefind", "QualityControl.TestProtocolTemplate");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_60");
            // Adds TT16, valid from 20261216, and TT17, valid from 20261217; the dates are typed
            // as yyyyMMdd strings.
            foreach (string day in new[] { "16", "17" })
            {
                user.Do("menu", "1282");
                user.Do("set", form, "tmpCodTbx", "TT" + day);
                user.Do("set", form, "ValidFromDateTbx", "202612" + day);
                user.Do("press", form, "1");
            }
            user.Do("menu", "1281");
            // Only the date is typed in find mode, so the date alone has to pick TT17.
            user.Do("set", form, "ValidFromDateTbx", "20261217");
            user.Do("press", form, "1");

            Gui.Form template = user.Form("DORBEFEN_TestTempl");
            // OK mode shows that the find loaded a record; the code box then shows which one.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, template.Mode);
            Assert.Equal("TT17", ((Gui.EditText)template.Items.Item("tmpCodTbx").Specific).Value.Trim());
            template.Close();
            company.Disconnect();
        }
    }
}
