/*
 * Plain data holder for one entry: Code, Description, ClassCode and a separate OriginalCode
 * string.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType
{
    internal class PointTypeEntry
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string ClassCode { get; set; }
        public string OriginalCode { get; set; }
        /// <summary>
        /// Every property starts as an empty string, so a new entry holds no null until a caller
        /// assigns one.
        /// </summary>
        public PointTypeEntry()
        {
            Code = "";
            Description = "";
            ClassCode = "";
            OriginalCode = "";
        }
    }
}
