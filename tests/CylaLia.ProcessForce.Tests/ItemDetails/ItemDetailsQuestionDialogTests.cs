using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// The item details question dialog (form DORBEFEN_IDQF, menu entry "1"): behind the licence check
    /// it opens from its form XML with its title and each label captioned from its own translation key.
    /// </summary>
    public class ItemDetailsQuestionDialogTests
    {
        [Fact]
        public void TheDialogOpensWithEachLabelCaptionedFromItsKey()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("1").LoadForm();

            Assert.Equal("DORBEFEN_IDQF", form.TypeEx);
            Assert.Equal(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title"), form.Title);
            foreach (var label in new[] { "LBLINF1", "LBLINF2", "LBLINF3", "LBLINF4", "LBLVAL" })
            {
                var caption = ((Gui.StaticText)form.Items.Item("QF_" + label).Specific).Caption;
                Assert.Equal(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_" + label + "_Caption"), caption);
            }
        }
    }
}
