namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ARSC: the archive is "A" and the name without its leading "O").
    partial class ResourceTable
    {
        protected override string TableName => "DORBEFEN_ORSC";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_Resource";
    }
}
