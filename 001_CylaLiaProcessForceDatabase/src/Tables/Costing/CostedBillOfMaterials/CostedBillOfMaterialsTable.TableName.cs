namespace CylaLia.ProcessForce.Database.Tables.Costing.CostedBillOfMaterials
{
    // The table's name, which the first commit does not give: the header of DORBEFEN_CBM1 (its lines),
    // named as the add-on names its other headers (DORBEFEN_OCMP / DORBEFEN_CMP1, DORBEFEN_OITC / DORBEFEN_ITC1).
    partial class CostedBillOfMaterialsTable
    {
        protected override string TableName => "DORBEFEN_OCBM";
    }
}
