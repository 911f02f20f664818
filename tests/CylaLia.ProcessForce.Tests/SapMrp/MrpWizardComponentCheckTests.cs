// The client's MRP wizard (form type 65215): it does not open while the general settings name no
// default production order component (the co-product based production orders the recommendations
// make need it); the user is told why.
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class MrpWizardComponentCheckTests
    {
        private const string WizardXml =
            "<Application><forms><action type=\"add\"><form uid=\"MRPW\" FormType=\"65215\" title=\"MRP Wizard\">" +
            "<items><action type=\"add\"><item uid=\"1\" type=\"4\" left=\"5\" top=\"100\" width=\"65\" height=\"19\"><specific caption=\"OK\"/></item></action></items>" +
            "</form></action></forms></Application>";

        [Fact]
        public void TheWizardDoesNotOpenWithoutTheDefaultProductionOrderComponent()
        {
            Company company = FreshDatabase.Make("sbo_test_sapmrp_wizard", "Configuration");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                string xml = WizardXml;
                application.LoadBatchActions(ref xml);

                Assert.ThrowsAny<Exception>(() => application.Forms.Item("MRPW"));

                // With the component set the wizard opens.
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sapmrp_wizard"))
                {
                    db.Open();
                    using (var fill = new NpgsqlCommand(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_MrpCoProdItemCode"" = 'COPROD'", db))
                        fill.ExecuteNonQuery();
                }
                xml = WizardXml;
                application.LoadBatchActions(ref xml);
                Assert.Equal("65215", application.Forms.Item("MRPW").TypeEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
