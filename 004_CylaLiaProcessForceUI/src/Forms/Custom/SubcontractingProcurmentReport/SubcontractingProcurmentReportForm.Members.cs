namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport
{
    internal partial class SubcontractingProcurmentReportForm
    {
        /// <summary>The manufacturing order whose procurement documents the report lists; set by the order's menu before the form opens.</summary>
        public static int DocEntry;

        /// <summary>The report's query (set by the constructor), taking the order's key as @DocEntry.</summary>
        private string query;
    }
}
