/*
 * Holds the item ID of the selector form's operations matrix, which InitializeForm fetches and
 * fills.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanningSelector
{
    internal partial class SimpleProductionPlanningSelectorForm
    {
        internal partial class Controls
        {
            internal class OperationsMatrixColumns
            {
                public const string Id = "operMtx";
            }
        }
    }
}
