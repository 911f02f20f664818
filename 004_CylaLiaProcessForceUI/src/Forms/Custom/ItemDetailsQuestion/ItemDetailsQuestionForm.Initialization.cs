/*
 * Gives the item-details question form its translated title and label captions when it is
 * initialized, and can check whether a form already holds an item with a given unique id.
 * InitializeForm makes all its caption writes between freezing and unfreezing the form.
 * IsObjectAlive only reads the form's item collection and changes nothing.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.Translations;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System.Collections;
    using System.Collections.Generic;

    [LoadForm("UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new string[] { "1" }, RequiredLicenceType.ItemDetails, RequiredLicenceType.CE)]
    [Log(AttributeExclude=true)]
    internal partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        public ItemDetailsQuestionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Freezing stops the form from redrawing after each of the six writes below, so the
            // user sees them appear together.
            form.Freeze(true);
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");
            // This must come after the last caption write, because a form left frozen does not
            // redraw.
            form.Freeze(false);
        }

        /// <summary>
        /// Check if a certain object already is alive within the current form
        /// </summary>
        /// <param name="form">Form</param>
        /// <param name="uniqueId">Unique ID of the specific object</param>
        /// <returns>True if object is found within the formular</returns>
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool foundObject = false;

            // The loop walks the item collection one by one. On an empty form MoveNext is false at
            // once, so the method returns false.
            IEnumerator allItems = form.Items.GetEnumerator();
            while (allItems.MoveNext())
            {
                // String equality here is ordinal and case-sensitive. For items "1", "2" and
                // "LBLINF1", the id "LBLINF1" matches on the third item and break ends the scan,
                // while "lblinf1" matches nothing.
                if (((Item)allItems.Current).UniqueID == uniqueId)
                {
                    foundObject = true;
                    break;
                }
            }
            return foundObject;
        }
    }
}
