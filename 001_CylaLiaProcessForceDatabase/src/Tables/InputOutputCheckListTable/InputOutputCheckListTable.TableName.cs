namespace CylaLia.ProcessForce.Database.Tables.InputOutputCheckListTable
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AIOCH: the archive is "A" and the name without its leading "O").
    partial class InputOutputCheckListTable
    {
        protected override string TableName => "DORBEFEN_OIOCH";
    }
}
