namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetailsQuestion
{
    partial class ItemDetailsQuestionEventHandler
    {
        // The control ids the constructor sets (on the question dialog and on the item details screen); no
        // file of the first commit declares them.
        private string ItemDetailsQuestionFormId;
        private string ItemDetailsQuestionFormComboBoxId;
        private string ItemDetailsQuestionFormButtonId;
        private string ItemDetailsQuestionFormLabelInfoId;
        private string ItemDetailsQuestionFormLabelValueId;
        private string ItemDetailsFormId;
        private string ItemDetailsFormCodeEditTextId;
    }
}
