namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM: the archive is "A" and the name without its leading "O").
    partial class BillOfManufacturingTable
    {
        protected override string TableName => "DORBEFEN_OBOM";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_OBOMCode";
    }
}
