namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Requested by plant maintenance (the inspection results' date filter).
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The date given as dd-MM-yyyy as an expression that the callers compare a document's
            /// creation or update date with (they place it after >= or <= in the text they build).
            /// </summary>
            public static string QualityControlTestsCreationWizardDateConditionSubQuery(string date)
            {
                System.DateTime value = System.DateTime.ParseExact(date, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                return "(SELECT TO_DATE('" + value.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + "', 'DD-MM-YYYY') FROM DUMMY)";
            }
        }
    }
}
