namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.MESInspectionPointTable
{
    // The table's name, which the first commit does not give: the inspection results screen looks up
    // an MES inspection point's DocEntry by its Code in "@DORBEFEN_OMIP" to open the MES inspection
    // point screen on it. The object's code is the type of that screen (DORBEFEN_MESInspPoint), as for
    // the other objects whose class gives none.
    partial class MESInspectionPointTable
    {
        protected override string TableName => "DORBEFEN_OMIP";
        protected override string ObjectCode => "DORBEFEN_MESInspPoint";
    }
}
