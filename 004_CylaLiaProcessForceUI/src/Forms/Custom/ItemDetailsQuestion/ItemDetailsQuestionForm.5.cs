/*
 * Sets the title and five label captions of the form named in its LoadForm attribute, taking each
 * text from Translation.GetTranslatedMessage for a fixed key. InitializeForm receives the form
 * once it exists and reaches each label through the form's item collection by its item id.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    using System.Runtime.CompilerServices;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    using CylaLia.Core.Translations;

    /// <summary>
    /// ItemDetailsQuestionForm
    /// </summary>
    [LoadForm(
        "DORBEFEN_IDQF", 
        @"UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", 
        new[] { "1" }, 
        RequiredLicenceType.DataAcquisition, 
        RequiredLicenceType.Enterprise
    )]
    internal partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ItemDetailsQuestionForm(SAPbouiCOM.Application application):base(application)
        {
        }

        // Each item id used here must resolve to an item whose Specific object is a StaticText; if
        // an id is missing or names another control type, the lookup or the cast throws.
        public override void InitializeForm(Form form)
        {
            // Freezing stops the form from redrawing while the title and captions change, so all
            // of them appear at once.
            form.Freeze(true);
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");
            // Must stay after the last caption write, since the form redraws only once it is
            // unfrozen.
            form.Freeze(false);
        }

    }
}
