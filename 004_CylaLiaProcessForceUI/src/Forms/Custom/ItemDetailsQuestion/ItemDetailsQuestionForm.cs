/*
 * Sets the localized title and five label captions of the item details question form.
 * InitializeForm freezes the form, finds each label by its id constant, casts it to a static text
 * and assigns text from Translation.GetTranslatedMessage by key, then unfreezes it. LoadForm ties
 * the form to its XML layout and a usage licence requirement.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm("DORBEFEN_IDQF", "UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new[] { "1" }, RequiredLicenceType.Usage, RequiredLicenceType.Any)]
    internal partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        public ItemDetailsQuestionForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops repainting while all six texts change, so they appear together at
                // Freeze(false).
                form.Freeze(true);

                form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
                ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
                ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
                ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
                ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
                ((SAPbouiCOM.StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");

                form.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
