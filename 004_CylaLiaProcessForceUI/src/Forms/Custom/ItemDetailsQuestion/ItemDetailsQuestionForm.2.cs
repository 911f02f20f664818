/*
 * Localizes the DORBEFEN_IDQF form when it is initialized: the title and five static-text labels
 * get their captions from translation keys, and the form is frozen while they change. The
 * constructor only passes the application on to the base initializer.
 */
using System.Runtime.CompilerServices;

using CylaLia.Core.UI.Attributes;

using CylaLia.Core.Translations;

using CylaLia.Core.UI.Forms;

using SAPbouiCOM;

using CylaLia.Core.DI.Database;

using CylaLia.Core;

using CylaLia.ProcessForce.Definitions;

using Microsoft.CSharp.RuntimeBinder;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    /// <summary>
    /// Registers this initializer for form type DORBEFEN_IDQF, loaded from the given XML layout, with
    /// the listed licence types as a requirement.
    /// </summary>
    [LoadForm("DORBEFEN_IDQF", "UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new []{"1"}, CylaLia.Core.RequiredLicenceType.BasicData, CylaLia.Core.RequiredLicenceType.UPN)]

    partial class ItemDetailsQuestionForm : AbstractFormInitializer

    {

        public ItemDetailsQuestionForm(Application application) : base(application)

        {
        }

        // Each label is found by its item id, and its Specific object is cast to StaticText. The
        // layout must hold every one of these ids as a static text item, or the lookup or the cast
        // fails.
        public override void InitializeForm(Form form)

        {

            // Freezing holds back redraws, so the title and all captions change in one visible
            // step.
            form.Freeze(true);

            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");

            // Ends the freeze set at the start, so the form repaints once with all new captions.
            form.Freeze(false);

        }

    }
}
