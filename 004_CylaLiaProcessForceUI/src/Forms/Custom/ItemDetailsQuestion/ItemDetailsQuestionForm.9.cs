/*
 * Sets up a question form. InitializeForm freezes the form, writes a translated title and five
 * translated static-text captions into items found by id constants, then unfreezes it.
 * IsObjectAlive is a separate helper that checks whether a form holds an item with a given unique
 * id.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm("UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml",
             new string[] { "1" },
             RequiredLicenceType.Light, RequiredLicenceType.Retail)]
    partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {
        public ItemDetailsQuestionForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            // Freezing groups the six updates between the two Freeze calls. If a lookup or cast
            // throws partway, Freeze(false) is never reached.
            form.Freeze(true);
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");

            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption");
            
            form.Freeze(false);
        }
        // Scans the items in order and stops at the first whose UniqueID matches uniqueId by
        // ordinal string equality, so case matters. Returns false when nothing matches, including
        // when the form has no items.
        bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool result = false;

            System.Collections.IEnumerator etm = form.Items.GetEnumerator();
            while (etm.MoveNext())
            {
                if (((Item)(etm.Current)).UniqueID == uniqueId)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
