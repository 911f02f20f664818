namespace CylaLia.ProcessForce.API.Grid.ManufacturingOrderReceiptFromProduction
{
    public static class ReceiptFromProductionGrid
    {
        /// <summary>The order's sales order line (matrix row, from 1) whose picker the user opened; -1 when none.</summary>
        public static int SalesOrderCFLRowNo = -1;
    }
}
