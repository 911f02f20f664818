namespace CylaLia.ProcessForce.Database.Tables.Costing.CostCategory
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OCCT
    // with five of this class's fields (U_CostCategoryCode, U_CostCode, U_CostName, ...).
    partial class CostCategoryTable
    {
        protected override string TableName => "DORBEFEN_OCCT";
    }
}
