namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.PointTypes
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OIPT, code DORBEFEN_InsPntType).
    partial class PointTypesTable
    {
        protected override string TableName => "DORBEFEN_OIPT";

        protected override string ObjectCode => "DORBEFEN_InsPntType";
    }
}
