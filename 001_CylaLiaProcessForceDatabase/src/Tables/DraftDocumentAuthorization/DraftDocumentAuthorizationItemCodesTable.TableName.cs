namespace CylaLia.ProcessForce.Database.Tables.DraftDocumentAuthorization
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ADDA1: the archive is "A" before the name).
    partial class DraftDocumentAuthorizationItemCodesTable
    {
        protected override string TableName => "DORBEFEN_DDA1";
    }
}
