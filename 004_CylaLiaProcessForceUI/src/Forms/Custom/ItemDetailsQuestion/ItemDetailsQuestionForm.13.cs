/*
 * Sets the title and five label captions of the item details question form from translation keys,
 * between Freeze(true) and Freeze(false) so the text changes are applied together. The label item
 * IDs are referenced through named constants rather than literals. IsObjectAlive reports whether a
 * form contains an item with a given unique ID.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemClassification;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm("UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new string[] { "1" }, RequiredLicenceType.BusinessObject)]
    partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemDetailsQuestionForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            // All six text changes are made while frozen, so they appear together once
            // Freeze(false) runs at the end.
            form.Freeze(true);

            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");
            form.Freeze(false);
        }

        // Walks form.Items with the non-generic enumerator and casts each entry to Item. It
        // compares UniqueID to uniqueId with C# string equality, which is ordinal and
        // case-sensitive, so "lblA" does not match "LBLA". The loop stops at the first match. With
        // no match, including a form with no items, it returns false.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool f = false;
            System.Collections.IEnumerator cols = form.Items.GetEnumerator();
            while (cols.MoveNext())
            {
                if (((Item)cols.Current).UniqueID == uniqueId)
                {
                    f = true;
                    break;
                }
            }

            return f;
        }
        #endregion
    }
}
