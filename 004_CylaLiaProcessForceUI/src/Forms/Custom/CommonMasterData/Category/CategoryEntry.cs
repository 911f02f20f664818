/*
 * Holds one category's data in six settable string properties, with no behaviour of its own.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Category
{
    internal class CategoryEntry
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Entity { get; set; }

        public string ClassCode { get; set; }

        public string OutOfService { get; set; }

        public string OriginalCode { get; set; }

        /// <summary>
        /// Each property starts as an empty string rather than null, but the public setters can
        /// still assign null later.
        /// </summary>
        public CategoryEntry()
        {
            Code = "";
            Description = "";
            Entity = "";
            ClassCode = "";
            OutOfService = "";
            OriginalCode = "";
        }
    }
}
