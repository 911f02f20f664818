namespace CylaLia.ProcessForce.Database.Tables.ResourcesProperty
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APRR: the archive is "A" and the name without its leading "O").
    partial class PropertiesTable
    {
        protected override string TableName => "DORBEFEN_OPRR";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_ResourceProp";
    }
}
