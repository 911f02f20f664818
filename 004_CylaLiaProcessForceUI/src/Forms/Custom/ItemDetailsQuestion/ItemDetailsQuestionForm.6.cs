/*
 * Loads the item details question form from its XML layout and, on initialization, replaces its
 * title and five label captions with translated messages looked up by key, all between a freeze
 * and unfreeze of the form.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm("DORBEFEN_IDQF", "UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new string[] { "1" }, RequiredLicenceType.Unlimited, RequiredLicenceType.Advanced)]
    partial class ItemDetailsQuestionForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemDetailsQuestionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Freezing suspends redrawing so the six text changes show up in one repaint instead
            // of one per change.
            form.Freeze(true);
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");

            // Unfreezing lets the form redraw with the translated texts.
            form.Freeze(false);
        }
    }
}
