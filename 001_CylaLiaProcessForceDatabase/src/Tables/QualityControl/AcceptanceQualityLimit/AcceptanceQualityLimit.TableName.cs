namespace CylaLia.ProcessForce.Database.Tables.QualityControl.AcceptanceQualityLimit
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OAQL
    // with U_AcceptanceQualityLimit, the acceptance quality limits this class holds.
    partial class AcceptanceQualityLimit
    {
        protected override string TableName => "DORBEFEN_OAQL";
        // The object's code, which the first commit does not give either: the type of the screen that edits it,
        // under which the add-on's API opens it (as most objects that ChangeRemarksFieldsIntoMemo names are called).
        protected override string ObjectCode => "DORBEFEN_AccQualLmt";
    }
}
