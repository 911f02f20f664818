namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>
        /// The row of the order's sales order lines (matrix row, from 1) that the sales orders
        /// selector fills first; -1: the selector appends its lines at the end.
        /// </summary>
        internal static int SalesOrderCFLRowNo = -1;
    }
}
