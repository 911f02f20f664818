/*
 * Holds one vendor's code, default flag and percentage as settable values.
 */
namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    class VendorData
    {
        public string Code { get; set; }
        public bool IsDefault { get; set; }
        public double Percentage { get; set; }
    }
}
