/*
 * Sets the title and five label captions of the item details question dialog from translation
 * keys, and provides a helper that tests whether an item ID exists on a form. The constructor only
 * passes the application to AbstractFormInitializer. InitializeForm does all of its work between
 * Freeze(true) and Freeze(false), so the dialog repaints once with the translated texts rather
 * than after each caption change.
 */
using SAPbouiCOM;





using CylaLia.Core.UI;

using CylaLia.Core.UI.Forms;

using CylaLia.Core.UI.Forms.Interfaces;

using CylaLia.Core.UI.Forms.UDO;

using CylaLia.Core.UI.Menu;

using CylaLia.Core.UI.ChooseFromLists;

using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Data;

using CylaLia.Core.UI.Grid;

using CylaLia.Core.UI.Grid.Columns;

using CylaLia.Core;

using CylaLia.Core.UI.Browser;

using CylaLia.Core.DataBinding;

using CylaLia.Core.Translations;

using CylaLia.Core.UI.WinForm;

using CylaLia.ProcessForce.UI.Helpers;

using CylaLia.ProcessForce.UI.Forms;

using CylaLia.ProcessForce.API;

using PostSharp.Patterns.Diagnostics;

using PostSharp.Patterns.Contracts;



namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion

{
    /// <summary>
    /// Form type "1" and the Add2006SP2 licence set this dialog apart from the other screens, which
    /// use DORBEFEN_ form types and CylaLiaView.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", "1", RequiredLicenceType.Add2006SP2, RequiredLicenceType.ProcessForce)]

    internal partial class ItemDetailsQuestionForm : AbstractFormInitializer

    {

        public ItemDetailsQuestionForm(Application application)

         : base(application)

        { }



        [Log]

        public override void InitializeForm(Form form)

        {

            form.Freeze(true);



            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");

            // Each label is fetched by its ID constant, and its Specific object is cast to
            // StaticText. If the item with that ID were another kind of control, the cast would
            // throw InvalidCastException and the remaining captions would not be set.
            StaticText labelInfo1Item = (StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific;

            labelInfo1Item.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");



            StaticText labelInfo2Item = (StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific;

            labelInfo2Item.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");



            StaticText labelInfo3Item = (StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific;

            labelInfo3Item.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");



            StaticText labelInfo4Item = (StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific;

            labelInfo4Item.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");



            StaticText labelComboBoxItem = (StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific;

            labelComboBoxItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");



            // Unfreezing comes last, after all five captions are in place, so the user never sees
            // a mix of translated and untranslated labels.
            form.Freeze(false);

        }



        /// <summary>
        /// Walks form.Items in order and compares each UniqueID with uniqueId using string ==,
        /// which is ordinal and case-sensitive, so "lbl1" does not match "LBL1". It returns false
        /// when nothing matches, including when the form has no items.
        /// </summary>
        private bool IsObjectAlive(Form form, string uniqueId)

        {

            bool result = false;

            foreach (SAPbouiCOM.Item item in form.Items)

            {

                if (item.UniqueID == uniqueId)

                {

                    result = true;

                    // One match is enough, so the scan stops at the first hit instead of visiting
                    // the remaining items.
                    break;

                }

            }

            return result;

        }

    }

}
