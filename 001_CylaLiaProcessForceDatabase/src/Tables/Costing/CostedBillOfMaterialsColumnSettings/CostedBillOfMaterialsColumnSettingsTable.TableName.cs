namespace CylaLia.ProcessForce.Database.Tables.Costing.CostedBillOfMaterialsColumnSettings
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OCBCS
    // with this class's fields (all three of them).
    partial class CostedBillOfMaterialsColumnSettingsTable
    {
        protected override string TableName => "DORBEFEN_OCBCS";
    }
}
