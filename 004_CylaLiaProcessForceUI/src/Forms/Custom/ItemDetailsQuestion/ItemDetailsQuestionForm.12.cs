/*
 * Registered under form type "1" with the Activities and ProFormaB licence types. InitializeForm
 * sets the form title and five label captions from translation keys, between Freeze(true) and
 * Freeze(false) so the form redraws once after all the text changes. IsObjectAlive tells whether
 * an item with a given unique ID is present on a form, and nothing in this class calls it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    [LoadForm(@"UI/Forms/Custom/ItemDetailsQuestion/DORBEFEN_ItemDetailsQuestionForm.xml", new[] { "1" }, RequiredLicenceType.Activities, RequiredLicenceType.ProFormaB)]
    partial class ItemDetailsQuestionForm : AbstractFormInitializer
    {

        public ItemDetailsQuestionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            form.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_Title");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo1Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF1_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo2Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF2_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo3Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF3_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelInfo4Id).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLINF4_Caption");
            ((StaticText)form.Items.Item(ItemDetailsQuestionFormLabelComboBoxId).Specific).Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsQuestionForm_LBLVAL_Caption"); 
            form.Freeze(false);
        }

        // Walks form.Items in order and stops at the first item whose UniqueID equals uniqueId
        // exactly, case included. It returns false when no item matches or the form has no items.
        // For example, with items "1", "2", "3" and uniqueId "2", it checks two items and returns
        // true.
        bool IsObjectAlive(Form form, string uniqueId)
        {
            bool returnVal = false;

            var enumItems = form.Items.GetEnumerator();

            while (enumItems.MoveNext())
            {
                if (((Item)enumItems.Current).UniqueID == uniqueId)
                {
                    returnVal = true;
                    break;
                }
            }

            return returnVal;
        }


    }
}
