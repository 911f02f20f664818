/*
 * Declares the routing object's interface: header fields plus five child line collections. Each
 * collection is a single object that stands for its current line and can also be enumerated. Four
 * of the line types repeat U_RtgCode and U_RtgOprCode, and the two resource-level types also share
 * U_RtgOprRscCode. Relation lines carry only U_BaseLine and U_POprLine.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    /// <summary>Routing (UDO DORBEFEN_Routing, header DORBEFEN_ORTG).</summary>
    public interface IRouting : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RtgCode { get; set; }
        /// <summary>
        /// U_Active is a plain string here, not a YesNoType.
        /// </summary>
        string U_Active { get; set; }
        string U_Remarks { get; set; }
        IRoutingOperations Operations { get; }
        IRoutingOperationProperties OperationProperties { get; }
        IRoutingOperationResources OperationResources { get; }
        IRoutingOperationResourceProperties OperationResourceProperties { get; }
        IRoutingRelations Relations { get; }
    }

    /// <summary>Operations lines (table DORBEFEN_RTG1); as a collection, the current line.</summary>
    public interface IRoutingOperations : IUDOChildBean, IEnumerable<IRoutingOperations>
    {
        string U_RtgCode { get; set; }
        /// <summary>
        /// U_RtgOprCode is an int on every line type that has it, while U_OprCode is the
        /// operation's string code.
        /// </summary>
        int U_RtgOprCode { get; set; }
        string U_OprCode { get; set; }
        int U_OprSequence { get; set; }
        int U_OprOverlayId { get; set; }
        string U_OprOverlayCode { get; set; }
        double U_OprOverlayQty { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// U_IgnoreYield, U_HasRelations and U_RelationType are strings, and nothing in the
        /// interface limits their values.
        /// </summary>
        string U_IgnoreYield { get; set; }
        string U_HasRelations { get; set; }
        string U_RelationType { get; set; }
        string U_TestProtocolNo { get; set; }
        /// <summary>The line's number (LineId).</summary>
        int U_LineNum { get; set; }
        /// <summary>The name of the line's operation.</summary>
        string DS_OprName { get; }
    }

    /// <summary>OperationProperties lines (table DORBEFEN_RTG2); as a collection, the current line.</summary>
    public interface IRoutingOperationProperties : IUDOChildBean, IEnumerable<IRoutingOperationProperties>
    {
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        string U_PrpCode { get; set; }
        /// <summary>
        /// Operation property lines have the same field set as ResourceProperties, including
        /// U_PrpConType typed as ConditionType.
        /// </summary>
        Enumerators.ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
        /// <summary>The line's number (LineId).</summary>
        int U_LineID { get; set; }
    }

    /// <summary>OperationResources lines (table DORBEFEN_RTG3); as a collection, the current line.</summary>
    public interface IRoutingOperationResources : IUDOChildBean, IEnumerable<IRoutingOperationResources>
    {
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        /// <summary>
        /// U_RtgOprRscCode is an int that OperationResourceProperties lines also carry.
        /// </summary>
        int U_RtgOprRscCode { get; set; }
        string U_RscCode { get; set; }
        string U_IsDefault { get; set; }
        /// <summary>
        /// The times and rates use the same names and types as on Resource. U_HasCycles and
        /// U_RscType, however, are strings here, where Resource uses YesNoType and ResourceType.
        /// </summary>
        double U_QueueTime { get; set; }
        double U_SetupTime { get; set; }
        double U_RunTime { get; set; }
        double U_StockTime { get; set; }
        string U_QueueRate { get; set; }
        string U_SetupRate { get; set; }
        string U_RunRate { get; set; }
        string U_StockRate { get; set; }
        string U_HasCycles { get; set; }
        double U_CycleCap { get; set; }
        string U_Remarks { get; set; }
        string U_MachineCode { get; set; }
        string U_RscType { get; set; }
        string U_IssueType { get; set; }
        string U_Project { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        /// <summary>The line's number (LineId).</summary>
        int U_LineNum { get; set; }
    }

    /// <summary>OperationResourceProperties lines (table DORBEFEN_RTG4); as a collection, the current line.</summary>
    public interface IRoutingOperationResourceProperties : IUDOChildBean, IEnumerable<IRoutingOperationResourceProperties>
    {
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        /// <summary>
        /// Resource property lines hold both U_RtgOprCode and U_RtgOprRscCode. Their number field
        /// is U_LineID, spelled as on operation property lines rather than U_LineNum.
        /// </summary>
        int U_RtgOprRscCode { get; set; }
        string U_PrpCode { get; set; }
        Enumerators.ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
        /// <summary>The line's number (LineId).</summary>
        int U_LineID { get; set; }
    }

    /// <summary>Relations lines (table DORBEFEN_RTG5); as a collection, the current line.</summary>
    public interface IRoutingRelations : IUDOChildBean, IEnumerable<IRoutingRelations>
    {
        /// <summary>
        /// U_BaseLine is an int and U_POprLine a string, so comparing the two needs a conversion.
        /// </summary>
        int U_BaseLine { get; set; }
        string U_POprLine { get; set; }
    }
}
