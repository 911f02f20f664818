namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectionLevel
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OILV
    // with U_InspectionLevel, the inspection levels this class holds.
    partial class InspectionLevel
    {
        protected override string TableName => "DORBEFEN_OILV";
        // The object's code, which the first commit does not give either: the type of the screen that edits it,
        // under which the add-on's API opens it (as most objects that ChangeRemarksFieldsIntoMemo names are called).
        protected override string ObjectCode => "DORBEFEN_InspectionLvl";
    }
}
