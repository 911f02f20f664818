/*
 * Holds one qualification record as settable properties: code, name, integer rating, remarks and a
 * second code, OriginalCode.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification
{
    internal class QualificationData
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int Rating { get; set; }
        public string Remarks { get; set; }
        public string OriginalCode { get; set; }

        /// <summary>
        /// Starts every string property empty instead of null and the rating at zero, so a new
        /// instance has no null values.
        /// </summary>
        public QualificationData()
        {
            this.Code = "";
            this.Name = "";
            this.Rating = 0;
            this.Remarks = "";
            this.OriginalCode = "";
        }
    }
}
