/*
 * Declares nested DataSources, DataTables and OperationsDataTableColumns classes within the
 * partial form class; none of them has members here.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanningSelector
{
    partial class SimpleProductionPlanningSelectorForm
    {
        internal class DataSources
        {
            internal class DataTables
            {
                internal class OperationsDataTableColumns
                {
                }

            }

        }
    }
}
