namespace CylaLia.ProcessForce.API.Documents.SelectDistributionRule
{
    /// <summary>
    /// The objects (and their lines) whose distribution rules the selection screen fills; the
    /// screens pass the name in the user data source BaseObjDS.
    /// </summary>
    public enum Objects
    {
        Header,
        BOM,
        BOMItem,
        BOMCoProduct,
        BOMScrap,
        BillOfMaterials,
        BillOfMaterialsItems,
        BillOfMaterialsCoProducts,
        BillOfMaterialsScraps,
        BillOfMaterialsTechnology,
        Resources,
        Routing,
        ManufacturingOrder,
        ManufacturingOrderInputItem,
        ManufacturingOrderCoItem,
        ManufacturingOrderScrap,
        ManufacturingOrderRoutingOprRes,
        ManufacturingOrders,
        ManufacturingOrdersCoProducts,
        ManufacturingOrdersScraps,
        OperationTimeRecording,
        OperationTimeRecordingAdjustment,
        OperationTimeRecordingLine,
        PickOrderDefinedRow,
        PickReceipt,
        // The routing screen names its resource lines so (RoutingEventHandler); they are the routing's.
        GeneralResource = Routing,
    }
}
