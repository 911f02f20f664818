/*
 * Declares the operation record, its UI loading contract and its three line collections:
 * properties (OPR1), resources (OPR2) and resource properties (OPR3). Each child interface is both
 * the field set of one line and an enumerable of lines, so callers either read and write the
 * current line's fields or iterate all lines. A resource property line belongs to the resource
 * line that carries the same U_OprRscCode, so that number is the key between the two collections.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Operation
{
    /// <summary>Operation (UDO DORBEFEN_Operation, header DORBEFEN_OOPR).</summary>
    public interface IOperation : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_OprCode { get; set; }
        string U_OprName { get; set; }
        string U_Remarks { get; set; }
        string U_IgnoreYield { get; set; }
        string U_TestProtocolNo { get; set; }
        IOperationProperties OperationProperties { get; }
        IOperationResources OperationResources { get; }
        IOperationResourceProperties OperationResourceProperties { get; }
    }

    /// <summary>The operation's load to its screen that leaves the screen's combo boxes as they are.</summary>
    public interface IUIOperation
    {
        /// <summary>
        /// Meant for loads that must skip the combo filling done by the operation's explicit
        /// UIUDOBean.LoadToForm, which also adds empty property lines.
        /// </summary>
        void LoadToFormWithoutComboBoxes(SAPbouiCOM.Form form);
    }

    /// <summary>OperationProperties lines (table DORBEFEN_OPR1); as a collection, the current line.</summary>
    public interface IOperationProperties : IUDOChildBean, IEnumerable<IOperationProperties>
    {
        string U_OprCode { get; set; }
        string U_PrpCode { get; set; }
        /// <summary>
        /// The property lines type the condition as ConditionType, while the resource property
        /// lines hold the same field as a string.
        /// </summary>
        API.Enumerators.ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>OperationResources lines (table DORBEFEN_OPR2); as a collection, the current line.</summary>
    public interface IOperationResources : IUDOChildBean, IEnumerable<IOperationResources>
    {
        /// <summary>
        /// The resource line's number within its operation; OperationResources.NumberLines assigns
        /// it, and both the resource property lines and the resCbx combo values refer to it.
        /// </summary>
        int U_OprRscCode { get; set; }
        /// <summary>
        /// Setting this in the implementation also calls TakeResource with the code.
        /// </summary>
        string U_RscCode { get; set; }
        string U_OprCode { get; set; }
        string U_IsDefault { get; set; }
        double U_QueueTime { get; set; }
        double U_SetupTime { get; set; }
        double U_RunTime { get; set; }
        double U_StockTime { get; set; }
        string U_QueueRate { get; set; }
        string U_SetupRate { get; set; }
        string U_RunRate { get; set; }
        string U_StockRate { get; set; }
        string U_Remarks { get; set; }
        API.Enumerators.YesNoType U_HasCycles { get; set; }
        double U_CycleCap { get; set; }
        string U_RscType { get; set; }
        string U_IssueType { get; set; }
        string U_MachineCode { get; set; }
        string U_Project { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
    }

    /// <summary>OperationResourceProperties lines (table DORBEFEN_OPR3); as a collection, the current line.</summary>
    public interface IOperationResourceProperties : IUDOChildBean, IEnumerable<IOperationResourceProperties>
    {
        /// <summary>
        /// Links the line to the resource line whose U_OprRscCode is equal; this number is the only
        /// tie between the two collections.
        /// </summary>
        int U_OprRscCode { get; set; }
        string U_OprCode { get; set; }
        string U_PrpCode { get; set; }
        /// <summary>
        /// Held as a string here, while IOperationProperties types this field as ConditionType.
        /// </summary>
        string U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
    }
}
