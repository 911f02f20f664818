// The client's change log (form type 285) opened on an orderless production document: the add-on stops its load
// with an error, as that object's history cannot be shown.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ChangeLogTests
    {
        [Fact]
        public void TheChangeLogOfAnOrderlessProductionDocumentIsRefused()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_changelog", "OrderlessProductionDocument");
            var user = new ClientUser();
            var errors = new List<string>();
            user.Application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) errors.Add(text); };

            user.Do("menu", "4876", user.Open("DORBEFEN_OlProd"));

            Assert.Equal(new[] { "DORBEFEN_CantOpenChangeLogForThisObject" }, errors);
            company.Disconnect();
        }
    }
}
