namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OCVC under the UDO DORBEFEN_VehInspRsn.
    partial class VehicleInspectionReasonsTable
    {
        protected override string TableName => "DORBEFEN_OCVC";

        protected override string ObjectCode => "DORBEFEN_VehInspRsn";
    }
}
