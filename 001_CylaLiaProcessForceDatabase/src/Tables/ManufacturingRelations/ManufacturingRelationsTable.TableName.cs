namespace CylaLia.ProcessForce.Database.Tables.ManufacturingRelations
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OMAR
    // with this class's fields (two of them).
    partial class ManufacturingRelationsTable
    {
        protected override string TableName => "DORBEFEN_OMAR";
    }
}
