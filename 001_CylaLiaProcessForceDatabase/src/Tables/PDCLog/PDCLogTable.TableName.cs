namespace CylaLia.ProcessForce.Database.Tables.PDCLog
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APDL: the archive is "A" and the name without its leading "O").
    partial class PDCLogTable
    {
        protected override string TableName => "DORBEFEN_OPDL";
    }
}
