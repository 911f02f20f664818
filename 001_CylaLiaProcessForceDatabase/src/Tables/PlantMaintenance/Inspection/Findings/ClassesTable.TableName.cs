namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Findings
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AIFN1: the archive is "A" and the name without its leading "O").
    partial class ClassesTable
    {
        protected override string TableName => "DORBEFEN_IFN1";
    }
}
