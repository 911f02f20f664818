using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The costed manufacturing order screen (menu DORBEFEN_CostedMor, form DORBEFEN_CstdMoMts), opened behind
    /// the licence check: it is shown on its materials tab.
    /// </summary>
    public class CostedManufacturingOrderScreenTests
    {
        [Fact]
        public void OpensShownOnTheMaterialsTab()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();

            Assert.Equal("DORBEFEN_CstdMoMts", form.TypeEx);
            Assert.True(form.Visible);
            Assert.True(((Gui.Folder)form.Items.Item("MatTab").Specific).Selected);
            Assert.Equal(1, form.PaneLevel);
        }
    }
}
