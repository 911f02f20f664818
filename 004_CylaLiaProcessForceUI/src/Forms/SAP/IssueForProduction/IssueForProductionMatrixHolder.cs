/*
 * Declares an empty class that has only a parameterless constructor and holds no state.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.IssueForProduction
{
    class IssueForProductionMatrixHolder
    {
        public IssueForProductionMatrixHolder()
        {
        }
    }
}
