/*
 * Sets the title and five label captions of a question form from translated messages, looking up
 * each label by its item ID after the form loads. The updates run between Freeze(true) and
 * Freeze(false), so the form is redrawn once rather than after each caption change.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm("DORBEFEN_IDQF", @"UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new string[] { "1" }, RequiredLicenceType.MASTER_COMBINE_LICENCE, RequiredLicenceType.PF)]
    internal partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        public ItemDetailsQuestionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);

            // Each Specific is cast to StaticText, so an item that is not a static text throws
            // InvalidCastException; each message key is the form name, then the label name, then
            // Caption.
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");

            // This must stay the last step, so that redrawing resumes only after every caption is
            // set.
            form.Freeze(false);
        }
    }
}
