using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>The materials shortage screen's Ok and Cancel buttons: its handler closes the screen.</summary>
    public class MaterialsShortageCloseTests
    {
        [Theory]
        [InlineData("Ok")]
        [InlineData("Cancel")]
        public void TheButtonClosesTheScreen(string button)
        {
            FreshDatabase.Make("sbo_test_s27_s27r2mfg_morms", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/MaterialsShortage/MaterialsShortage.xml"));
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORMS");
            string uid = form.UniqueID;

            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "press", new List<string> { uid, button } });

            Assert.DoesNotContain(application.Forms.Cast<Gui.Form>(), f => f.UniqueID == uid);
        }
    }
}
