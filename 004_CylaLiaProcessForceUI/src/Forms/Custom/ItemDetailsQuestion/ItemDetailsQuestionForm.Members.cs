namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetailsQuestion
{
    internal partial class ItemDetailsQuestionForm
    {
        // The dialog's labels: the four info lines and the one beside the combo box. Their ids are
        // the handler's label ids (QF_LBLINF, QF_LBLVAL) as their caption keys name them
        // (..._LBLINF1_Caption ... _LBLINF4_Caption, ..._LBLVAL_Caption).
        private const string ItemDetailsQuestionFormLabelInfo1Id = "QF_LBLINF1";
        private const string ItemDetailsQuestionFormLabelInfo2Id = "QF_LBLINF2";
        private const string ItemDetailsQuestionFormLabelInfo3Id = "QF_LBLINF3";
        private const string ItemDetailsQuestionFormLabelInfo4Id = "QF_LBLINF4";
        private const string ItemDetailsQuestionFormLabelComboBoxId = "QF_LBLVAL";
    }
}
