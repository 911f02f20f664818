// The expiry date evaluation template screen: a date expression typed into the template's text box, with the
// item placeholder its button appends, validates on the validation screen with the item's value put in.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Builds a template partly by typing and partly with the item button, then validates it for
    /// one item code.
    /// </summary>
    public class ExpiryDateValidationFormulaTests
    {
        [Fact]
        public void ATypedDateExpressionWithTheItemPlaceholderValidates()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_expiry_formula", "ExpiryDateEvalTemplate");
            try
            {
                var user = new ClientUser();
                Gui.Application application = user.Application;
                // Each step is a client command sent through ClientUser.Do, such as set or press
                // with a form ID and an item ID.
                void Act(params string[] args) => user.Do(args);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ExpExtTempl").LoadForm();
                // Types the expression up to an open string literal, so the placeholder the button
                // appends lands inside LENGTH('...').
                Act("set", form.UniqueID, "TmplEdt", "ADD_DAYS(TO_DATE('20260101', 'YYYYMMDD'), LENGTH('");
                Act("press", form.UniqueID, "ItmBtn");
                // Reads back the stored template, which now ends with the placeholder, and closes
                // the literal and both calls, giving ADD_DAYS(TO_DATE('20260101', 'YYYYMMDD'),
                // LENGTH('%ItemCode%')).
                Act("set", form.UniqueID, "TmplEdt", form.DataSources.DBDataSources.Item("@DORBEFEN_OEET").GetValue("U_Template", 0).Trim() + "'))");
                Act("press", form.UniqueID, "ValBtn");
                Gui.Form validation = user.Form("DORBEFEN_ExpDtValid");
                Act("set", validation.UniqueID, "ItemCodeTxt", "FG01");
                Act("press", validation.UniqueID, "Validate");

                Assert.Equal("", validation.DataSources.UserDataSources.Item("MORErr").ValueEx);
                // FG01 has four characters, so LENGTH gives 4, and 20260101 plus four days is
                // 20260105.
                Assert.Equal("20260105", validation.DataSources.UserDataSources.Item("SAPRslt").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
