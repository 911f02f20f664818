/*
 * Fixed identifiers for the issue for production screen: form type, a button ID, and a
 * choose-from-list ID.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.IssueForProduction
{
    class IssueForProductionForm
    {
        public const string ISSUE_FOR_PRODUCTION_FORM_TYPE = "720";
        public const string TO_PRODUCTION_BUTTON_ID = "toProd";
        public const string CFL_UNIQUE_ID = "CFL_ISSUE_FOR_PRODUCTION";
    }
}
