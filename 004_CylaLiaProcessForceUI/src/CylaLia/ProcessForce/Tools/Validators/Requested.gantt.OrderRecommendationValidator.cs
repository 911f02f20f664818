namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
        /// <summary>
        /// A document the order recommendations created: its key and type code (as the validator
        /// records them on Add), and the number, series name and business partner the created
        /// recommendations screen reads for it; each starts empty.
        /// </summary>
        internal class CreatedDocument
        {
            public string DocumentId { get; set; } = "";
            public string DocumentType { get; set; } = "";
            public string DocumentNo { get; set; } = "";
            public string SeriesId { get; set; } = "";
            public string BusinessPartnerCode { get; set; } = "";
        }
    }
}
