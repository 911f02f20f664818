/*
 * Carries four settable strings describing one inspection method entry, with no behaviour of its
 * own.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method
{
    class MethodEntry
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string ClassCode { get; set; }
        public string OriginalCode { get; set; }

        /// <summary>
        /// Sets every property to an empty string, so a new entry holds no nulls until a caller
        /// assigns one.
        /// </summary>
        public MethodEntry()
        {
            Code = "";
            Description = "";
            ClassCode = "";
            OriginalCode = "";
        }
    }
}
