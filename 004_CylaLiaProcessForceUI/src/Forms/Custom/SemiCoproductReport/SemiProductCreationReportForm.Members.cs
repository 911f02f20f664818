using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    internal partial class SemiProductCreationReportForm
    {
        /// <summary>The manufacturing orders the report lists; the order screen's handler sets them before it opens the report.</summary>
        public static IEnumerable<int> ListOfDocEntrys { get; set; }
    }
}
