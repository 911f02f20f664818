/*
 * Prepares the item details question screen after it loads. While redraw is suspended, it sets the
 * form title and the captions of five static text labels to translated messages looked up by fixed
 * keys.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion 
{
    /// <summary>
    /// Opens layout DORBEFEN_ItemDetailsQuestionForm.xml as screen DORBEFEN_IDQF extending screen "1",
    /// available only under Premium or Developer licences.
    /// </summary>
    [LoadForm("DORBEFEN_IDQF", "UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", "1", RequiredLicenceType.Premium, RequiredLicenceType.Developer)]
    partial class ItemDetailsQuestionForm : AbstractFormInitializer 
    {
        public ItemDetailsQuestionForm(Application application) : base(application) { }

        /// <summary>
        /// Each label's Specific is cast to StaticText, so each id constant must name a static text
        /// item in the layout, or the cast throws.
        /// </summary>
        public override void InitializeForm(Form form) 
        {
            // Freezing keeps the form from redrawing after every caption change.
            form.Freeze(true);

            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");

            // Unfreezing lets the form repaint once with all the new texts.
            form.Freeze(false);
        }
    }
}
