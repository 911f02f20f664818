namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    // The table's name, which the first commit does not give: the resource screen's matrix DORBEFEN_RSC3
    // (its handlers' Table and EnableSql columns) holds this class's fields (Table, IsSqlQueryEnabled,
    // ...).
    partial class ResourcePlanningInformationTable
    {
        protected override string TableName => "DORBEFEN_RSC3";
    }
}
