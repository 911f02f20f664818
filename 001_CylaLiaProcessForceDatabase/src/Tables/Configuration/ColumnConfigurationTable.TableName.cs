namespace CylaLia.ProcessForce.Database.Tables.Configuration
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OCLC
    // with U_ParentId, this class's parent column.
    partial class ColumnConfigurationTable
    {
        protected override string TableName => "DORBEFEN_OCLC";
    }
}
