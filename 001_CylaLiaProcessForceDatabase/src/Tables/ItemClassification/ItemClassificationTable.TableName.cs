namespace CylaLia.ProcessForce.Database.Tables.ItemClassification
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OICL under the UDO DORBEFEN_ItemClass.
    partial class ItemClassificationTable
    {
        protected override string TableName => "DORBEFEN_OICL";

        protected override string ObjectCode => "DORBEFEN_ItemClass";
    }
}
