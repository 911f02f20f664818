/*
 * Holds one batch number together with a quantity as a mutable pair. The parameterless constructor
 * starts with an empty batch number and a zero quantity.
 */
namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class Batch
    {
        private string batchNumber;
        private double quantity;

        public Batch()
        {
            this.batchNumber = string.Empty;
            this.quantity = 0.0;
        }

        /// <summary>
        /// Stores both arguments as given, with no check, so a null batch number or a negative
        /// quantity is kept.
        /// </summary>
        public Batch(string batchNumber, double quantity)
        {
            this.batchNumber = batchNumber;
            this.quantity = quantity;
        }

        public string BatchNumber
        {
            get
            {
                return this.batchNumber;
            }
            set
            {
                this.batchNumber = value;
            }
        }

        public double Quantity
        {
            get
            {
                return this.quantity;
            }
            set
            {
                this.quantity = value;
            }
        }
    }
}
