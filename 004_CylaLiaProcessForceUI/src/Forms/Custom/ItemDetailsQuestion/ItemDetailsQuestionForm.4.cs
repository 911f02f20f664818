/*
 * Fills in the text of the item details question dialog: when the form is initialized, its title
 * and five label captions are read from translation keys and written to the form while it is
 * frozen. The label item ids are the constants of this partial class.
 */
using SAPbouiCOM;

#region License
using CylaLia.Core.Authorization;
using RequiredLicenceType = CylaLia.Core.Unity.LicenceKeys.RequiredLicenceType;
#endregion
using System.Xml.Serialization;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core;
using CylaLia.Core.ChooseFromLists;
using CylaLia.ProcessForce.API.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.ChooseFromLists;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm("DORBEFEN_IDQF", @"UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new string[] { "1" }, requiredCores: RequiredLicenceType.UIAPI)]
    partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        // The ItemDetailsQuestion form, of type DORBEFEN_IDQF, loads from its XML layout only when
        // the UIAPI licence core is present, and takes menu id "1".
        public ItemDetailsQuestionForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Runs once the XML layout has created the form's items, so every item id looked up here
        // must exist in that layout.
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            // Each key resolves to text in the current language. The casts below require those
            // items to be static texts in the layout.
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");
            // Pairs with the freeze above. Until this runs, the form does not redraw.
            form.Freeze(false);
        }

    }
}
