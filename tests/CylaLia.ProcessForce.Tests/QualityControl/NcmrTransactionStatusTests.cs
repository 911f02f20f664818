using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The NCMR transaction screen (menu DORBEFEN_ONTR) on a database of its own with 001's NCMR object: it opens
    /// in add mode with the new document's number, and its status combo offers the statuses its handler knows,
    /// each opening its own date box.
    /// </summary>
    public class NcmrTransactionStatusTests
    {
        [Fact]
        public void ANewNcmrTakesAStatusThatOpensItsDate()
        {
            FreshDatabase.Make("sbo_test_ncmr_status", "QualityControl.NcmrTransaction");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ONTR").LoadForm();
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal("1", ((Gui.EditText)form.Items.Item("DocNumTbx").Specific).Value);

            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "StatusCmb", "OH" } });

            Assert.True(form.Items.Item("OnHDatTbx").Enabled);
            Assert.False(form.Items.Item("CrtDatTbx").Enabled);
        }
    }
}
