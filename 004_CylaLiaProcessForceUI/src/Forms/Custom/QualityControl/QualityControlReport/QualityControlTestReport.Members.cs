namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport
{
    internal partial class QualityControlTestReport
    {
        // The endings of a range's two items ("itemCode_f" / "itemCode_t", see ItemUidToDbFieldMapping).
        private static readonly string _fromSuffix = "_f";
        private static readonly string _toSuffix = "_t";

        // The warehouses the report may cover: the same query as the selection criteria screens' warehouse grid.
        private readonly string whsQuery = CloseManufacturingOrdersSelectionCriteria.CloseManufacturingOrdersSelectionCriteriaForm.whsQuery;
    }
}
