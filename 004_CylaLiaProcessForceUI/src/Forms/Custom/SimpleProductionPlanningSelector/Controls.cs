/*
 * Nests an empty OperationsMatrixColumns class inside the form's partial Controls class.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanningSelector
{
    partial class SimpleProductionPlanningSelectorForm
    {
        internal partial class Controls
        {
            internal class OperationsMatrixColumns
            {
            }

        }
    }
}
