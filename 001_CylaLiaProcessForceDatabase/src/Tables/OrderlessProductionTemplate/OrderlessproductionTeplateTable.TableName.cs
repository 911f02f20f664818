namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionTemplate
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APRT: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class OrderlessproductionTeplateTable
    {
        protected override string TableName => "DORBEFEN_OPRT";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_OlProdTepl";
    }
}
