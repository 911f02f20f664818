// The resource planning parameters screen (menu DORBEFEN_RscPlanInfFrm, form type DORBEFEN_RscPlParam):
// choosing what an info line reads from (its table combo) lists that source's fields in the line's
// field combo. The screen is opened behind the licence check, as its menu entry would open it once
// the licence is granted.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    public class ResourcePlanningInfoScreenTests
    {
        [Fact]
        public void ChoosingTheDynamicTimesForALineListsTheOperationAndResourceTimesInItsFieldCombo()
        {
            CylaLia.ProcessForce.Tests.API.ApiDatabase.Prepare();
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_RscPlanInfFrm").LoadForm();
            Assert.Equal("DORBEFEN_RscPlParam", form.TypeEx);

            // The user's pick in the second line's table combo ("set <form> typCbx2 Dyn").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "typCbx2", "Dyn" } });

            var fields = ((Gui.ComboBox)form.Items.Item("fld2Cbx").Specific).ValidValues.Cast<Gui.ValidValue>().Select(v => v.Value).ToList();
            Assert.Equal(new[] { "#OprStart", "#OprEnd", "#OprDur", "#RscStartSet", "#RscStartSto", "#RscStartRun", "#RscStartQue",
                "#RscEndSet", "#RscEndSto", "#RscEndRun", "#RscEndQue", "#RscRunDuration", "#RscSetDuration" }, fields);
            Assert.Empty(((Gui.ComboBox)form.Items.Item("fld1Cbx").Specific).ValidValues.Cast<Gui.ValidValue>());
        }
    }
}
