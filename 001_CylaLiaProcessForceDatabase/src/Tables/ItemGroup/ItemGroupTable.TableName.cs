namespace CylaLia.ProcessForce.Database.Tables.ItemGroup
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OIGR under the UDO DORBEFEN_OIGroup.
    partial class ItemGroupTable
    {
        protected override string TableName => "DORBEFEN_OIGR";

        protected override string ObjectCode => "DORBEFEN_OIGroup";
    }
}
