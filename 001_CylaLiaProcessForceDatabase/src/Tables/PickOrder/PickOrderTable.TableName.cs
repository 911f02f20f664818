namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OPOR under the UDO DORBEFEN_PickOrder; its lines are DORBEFEN_POR1...
    partial class PickOrderTable
    {
        protected override string TableName => "DORBEFEN_OPOR";

        protected override string ObjectCode => "DORBEFEN_PickOrder";
    }
}
