// The QC test pool screen's status combo (StatusCmb over U_Status) and its five date boxes: a status
// picked there stamps its own date and leaves only its own box open.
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
    /// Checks what picking status ST does on a new pool: its own date, another status's date and
    /// which date boxes stay editable.
    /// </summary>
    public class QualityControlTestPoolStatusDateTests
    {
        [Fact]
        public void APickedStatusStampsItsDateAndOpensOnlyItsBox()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qcpsts", "QualityControlTestPool");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
                // Menu 1282 puts the loaded form into add mode, as the pool add screen test
                // asserts.
                application.ActivateMenuItem("1282");
                // Sets the status combo to ST through the non-public Commands.Run in the assembly
                // holding Gui.Application.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "StatusCmb", "ST" } });

                Gui.DBDataSource pool = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
                Assert.Equal("ST", pool.GetValue("U_Status", 0).Trim());
                // Only non-emptiness of U_Start is checked, since the stamped date depends on when
                // the test runs.
                Assert.NotEqual(string.Empty, pool.GetValue("U_Start", 0).Trim());
                // U_Closed stays empty: picking ST stamps no other status's date.
                Assert.Equal(string.Empty, pool.GetValue("U_Closed", 0).Trim());
                // StrDatTbx, the box of ST's date, stays editable while CrdDatTbx is closed.
                Assert.True(form.Items.Item("StrDatTbx").Enabled);
                Assert.False(form.Items.Item("CrdDatTbx").Enabled);
            }
            finally
            {
                // Disconnects in finally so the company connection is released even after a failed
                // assertion.
                company.Disconnect();
            }
        }
    }
}
