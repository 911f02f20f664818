using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    /// <summary>
    /// Where a resource's planning information line (and its warning) takes its value from: a field of
    /// the manufacturing order, of its routing operations, of their resource lines, or a value the
    /// scheduling fills in itself. Stored under the table codes the planning information screen uses
    /// ("OMOR", "MOR12", "MOR16", "Dyn"); no table is stored empty.
    /// </summary>
    public enum ResourcePlanningInformationTableType
    {
        [DatabaseValue("")]
        NORMAL,
        [DatabaseValue("OMOR")]
        MANUFACTURINGORDER,
        [DatabaseValue("MOR12")]
        MFGORDER_OPERATION,
        [DatabaseValue("MOR16")]
        OPERATION,
        [DatabaseValue("Dyn")]
        OPERATION_RESOURCE,
        // Other spellings of the resource screen's handler pieces for the same values.
        [DatabaseValue("")]
        RESOURCE_STORAGE = NORMAL,
        [DatabaseValue("OMOR")]
        ProductionOrder = MANUFACTURINGORDER,
        [DatabaseValue("MOR12")]
        Operation = MFGORDER_OPERATION,
        [DatabaseValue("MOR16")]
        Resource = OPERATION,
        [DatabaseValue("Dyn")]
        Other = OPERATION_RESOURCE,
    }
}
