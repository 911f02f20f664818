/*
 * Names the selector form's operations data table and its five columns. The same column IDs are
 * used to read the incoming source table, and they match the IDs of the matrix columns they are
 * bound to.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanningSelector
{
    internal partial class SimpleProductionPlanningSelectorForm
    {
        internal partial class DataSources
        {
            internal class DataTables
            {
                public const string OperationsDataTable = "operDt";

                internal class OperationsDataTableColumns
                {
                    /// <summary>
                    /// Holds a 1-based sequence number that the fill routine writes itself instead
                    /// of copying it from the source.
                    /// </summary>
                    public const string RowNumberColumnId = "rowNoCol";
                    public const string MorDocEntryColumnId = "morDcECol";
                    public const string MorItemCodeColumnId = "morItCCol";
                    public const string MorStatusColumnId = "morStsCol";
                    public const string OperationCodeColumnId = "oprCodCol";
                }
            }
        }
    }
}
