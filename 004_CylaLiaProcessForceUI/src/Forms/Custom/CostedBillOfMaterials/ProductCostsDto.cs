/*
 * Carries six cost figures as read-write double properties, each backed by its own private field,
 * with no checks or calculation.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public class ProductCostsDto
    {
        /// <summary>
        /// Fields start at 0.0, so any figure never set reads as zero.
        /// </summary>
        private double _tcMaterial;
        private double _tcResources;
        private double _tcFixedOH;
        private double _tcVariableOH;
        private double _tcTotal;
        private double _totalValue;
        public double TCMaterial { get => _tcMaterial; set => _tcMaterial = value; }
        public double TCResources { get => _tcResources; set => _tcResources = value; }
        public double TCFixedOH { get => _tcFixedOH; set => _tcFixedOH = value; }
        public double TCVariableOH { get => _tcVariableOH; set => _tcVariableOH = value; }
        /// <summary>
        /// Stored as given; nothing keeps it equal to the sum of the other costs.
        /// </summary>
        public double TCTotal { get => _tcTotal; set => _tcTotal = value; }
        public double TotalValue { get => _totalValue; set => _totalValue = value; }
    }
}
