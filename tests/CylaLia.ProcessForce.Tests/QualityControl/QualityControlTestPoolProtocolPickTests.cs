// The QC test pool screen's test protocol box (TstPrNTbx and its list CFL_TestProtocolNo): a protocol
// that creates pools, picked there, becomes the pool's protocol and gives a new pool its defaults.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// A single test picks a protocol on a pool form and checks the protocol and the three defaults
    /// stored on the pool.
    /// </summary>
    public class QualityControlTestPoolProtocolPickTests
    {
        [Fact]
        public void APickedProtocolBecomesThePoolsProtocolWithItsDefaults()
        {
            // The database holds the pool and test protocol sets; the returned Company seeds the
            // protocol and is disconnected in finally.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qcpprot", "QualityControlTestPool", "QualityControl.TestProtocol");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The only protocol has Code '1' and U_FrqCreatePool set to 'Y'; the pick below
                // selects it by that Code.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\", \"U_FrqCreatePool\") VALUES ('1', '1', 'TP-POOL', 'Y')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
                application.ActivateMenuItem("1282");
                // The "choose" verb picks key "1" in the list of the TstPrNTbx box on this form.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "TstPrNTbx", "1" } });

                Gui.DBDataSource pool = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
                // The pool stores the protocol's code TP-POOL, not the key "1" that was picked.
                Assert.Equal("TP-POOL", pool.GetValue("U_TestProtocolNo", 0).Trim());
                // The seeded protocol row sets none of the status, test status or transaction type
                // fields, yet the pool must hold CR, TD and PG after the pick.
                Assert.Equal("CR", pool.GetValue("U_Status", 0).Trim());
                Assert.Equal("TD", pool.GetValue("U_TestStatus", 0).Trim());
                Assert.Equal("PG", pool.GetValue("U_TransType", 0).Trim());
            }
            finally
            {
                // Disconnecting in finally closes the company connection even when an assertion
                // throws.
                company.Disconnect();
            }
        }
    }
}
