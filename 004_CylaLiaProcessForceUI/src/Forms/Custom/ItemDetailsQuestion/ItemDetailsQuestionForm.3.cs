/*
 * Sets up a question form after it is built from its XML. InitializeForm fills the title and five
 * static labels with translated text, looked up by message key, while the form is frozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    using CylaLia.Core.UI.Forms;

    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_IDQF", "UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new string[] { "1" }, CylaLia.Licence.RequiredLicenceType.ItemDetails, CylaLia.Licence.RequiredLicenceType.BaseLicense)]
    internal partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        public ItemDetailsQuestionForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Freezing stops the form from repainting after each caption change, so all six text
            // updates appear at once.
            form.Freeze(true);
            form.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");
            // Unfreezing lets the form redraw once with every new caption in place.
            form.Freeze(false);
        }
    }
}
