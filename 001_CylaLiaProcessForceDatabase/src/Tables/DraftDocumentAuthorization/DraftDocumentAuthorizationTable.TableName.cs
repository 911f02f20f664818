namespace CylaLia.ProcessForce.Database.Tables.DraftDocumentAuthorization
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ADDA: the archive is "A" and the name without its leading "O").
    partial class DraftDocumentAuthorizationTable
    {
        protected override string TableName => "DORBEFEN_ODDA";
    }
}
