namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectionLevel
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OILV
    // with U_InspectionLevel, the inspection levels this class holds.
    partial class InspectionLevel
    {
        protected override string TableName => "DORBEFEN_OILV";
    }
}
