// The add-on's own forms as a click on their menu entry opens them: the framework finds the
// [LoadForm] initializer of the entry, loads the form XML shipped with the add-on and initializes it.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Forms
{
    public class FormOpeningTests
    {
        [Fact]
        public void TheLabelsMenuOpensTheLabelFormFromItsXml()
        {
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"DORBEFEN_61\" FatherUID=\"4352\" String=\"Labels\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int openForms = application.Forms.Count;

            application.ActivateMenuItem("DORBEFEN_61");

            Assert.Equal(openForms + 1, application.Forms.Count);
            Form form = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_Label", form.TypeEx);
            Assert.True(form.Visible);
            Assert.Equal(BoFormItemTypes.it_BUTTON, form.Items.Item("1").Type);
            Assert.Equal(BoFormItemTypes.it_BUTTON, form.Items.Item("2").Type);
        }
    }
}
