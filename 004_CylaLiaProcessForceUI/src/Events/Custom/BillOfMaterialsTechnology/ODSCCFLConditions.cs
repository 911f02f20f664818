// The field names the technology screen's choose-from-list conditions take by nameof (resources by
// code, property words by word code); no file of the first commit declares the class.
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    internal class ODSCCFLConditions
    {
        public string U_RscCode { get; set; }
        public string U_WordCode { get; set; }
    }
}
