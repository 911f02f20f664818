namespace CylaLia.ProcessForce.Database.Tables.ReasonCodes
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AORSCD: the archive is "A" and the name without its leading "O").
    partial class ReasonCodesTable
    {
        protected override string TableName => "DORBEFEN_ORSCD";
    }
}
