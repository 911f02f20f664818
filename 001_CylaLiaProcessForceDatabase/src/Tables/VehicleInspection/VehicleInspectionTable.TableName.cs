namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its fields
    // (CoveredR, ClosedR, ... Rmrks) in DORBEFEN_OCVI under the UDO DORBEFEN_VehInsp.
    partial class VehicleInspectionTable
    {
        protected override string TableName => "DORBEFEN_OCVI";

        protected override string ObjectCode => "DORBEFEN_VehInsp";
    }
}
