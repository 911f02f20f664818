namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    // The table's name, which the first commit does not give: the add-on reads DORBEFEN_OCVR by
    // U_VGrpCode; its screen and handlers are of type DORBEFEN_VehInspGrp.
    partial class VehicleInspectionGroupTable
    {
        protected override string TableName => "DORBEFEN_OCVR";

        protected override string ObjectCode => "DORBEFEN_VehInspGrp";
    }
}
