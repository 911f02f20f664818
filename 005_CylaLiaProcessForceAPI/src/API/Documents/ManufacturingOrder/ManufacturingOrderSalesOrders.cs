namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial class ManufacturingOrderSalesOrders
    {
        private string lineNum2;

        /// <summary>
        /// The sales order line's number as the sales order shows it (its VisOrder + 1), kept with
        /// the current line of the order; it is no column of the table and is not saved.
        /// </summary>
        public string LineNum2
        {
            get { return Line().lineNum2; }
            set { Line().lineNum2 = value; }
        }

        private ManufacturingOrderSalesOrders Line()
        {
            return CurrentPos >= Count ? this : (ManufacturingOrderSalesOrders)Childs[CurrentPos];
        }
    }
}
