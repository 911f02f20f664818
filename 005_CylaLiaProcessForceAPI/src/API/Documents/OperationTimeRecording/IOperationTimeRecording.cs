/*
 * Declares the contract of an operation time recording: a header with numbering, date, remarks and
 * a closed flag, plus three child collections, each exposing its current row's fields and
 * enumerating its rows. Employee time rows and reason rows point at a recording line through
 * U_BaseLine. A recording line points at the order line it books through its base entry, number
 * and line number.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    /// <summary>Operation time recording (UDO DORBEFEN_OperTimeRec, header DORBEFEN_OOTR).</summary>
    public partial interface IOperationTimeRecording : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        DateTime U_DocDate { get; set; }
        string U_Remarks { get; set; }
        string U_Closed { get; set; }
        IOperationTimeRecordingLines Lines { get; }
        IOperationTimeRecordingEmployeeTimeRecords EmployeeTimeRecords { get; }
        IOperationTimeRecordingReasons Reasons { get; }
    }

    /// <summary>Lines lines (table DORBEFEN_OTR1); as a collection, the current line.</summary>
    public partial interface IOperationTimeRecordingLines : IUDOChildBean, IEnumerable<IOperationTimeRecordingLines>
    {
        /// <summary>
        /// The adjustment copies these three base values into its manufacturing order reference,
        /// and CheckClosed treats lines with equal U_BaseEntry and U_BaseLineNum as the same task.
        /// </summary>
        int U_BaseEntry { get; set; }
        string U_BaseDocNum { get; set; }
        int U_BaseLineNum { get; set; }
        string U_RelatedType { get; set; }
        string U_OprCode { get; set; }
        string U_RscCode { get; set; }
        RecordingTimeType U_TimeType { get; set; }
        /// <summary>
        /// Unlike the members around it, this is held in a private field on each line object and
        /// not in the line table.
        /// </summary>
        string OperationStatus { get; set; }
        DateTime U_StartDate { get; set; }
        /// <summary>
        /// Only the time of day counts: Moment adds it to U_StartDate's date, and a start date that
        /// is not entered makes the whole start DateTime.MinValue.
        /// </summary>
        DateTime U_StartTime { get; set; }
        DateTime U_EndDate { get; set; }
        DateTime U_EndTime { get; set; }
        /// <summary>
        /// Goes through DurationField on the field dictionary instead of Get and Set, as U_Effort
        /// does.
        /// </summary>
        TimeSpan U_WorkingHours { get; set; }
        /// <summary>Stored as whole seconds.</summary>
        TimeSpan U_Effort { get; set; }
        int U_NrOfResources { get; set; }
        string U_Remarks { get; set; }
        string U_AcctCode { get; set; }
        double U_FixedCost { get; set; }
        double U_VariableCost { get; set; }
        double U_ReceiptedQty { get; set; }
        string U_Project { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        double U_NetQty { get; set; }
        string U_Closed { get; set; }
    }

    /// <summary>EmployeeTimeRecords lines (table DORBEFEN_OTR2); as a collection, the current line.</summary>
    public partial interface IOperationTimeRecordingEmployeeTimeRecords : IUDOChildBean, IEnumerable<IOperationTimeRecordingEmployeeTimeRecords>
    {
        /// <summary>
        /// The recording line this row belongs to; CopyEmplyeeTimeRecording selects rows by it.
        /// </summary>
        int U_BaseLine { get; set; }
        int U_EmplID { get; set; }
        DateTime U_DateFrom { get; set; }
        DateTime U_TimeFrom { get; set; }
        DateTime U_DateTo { get; set; }
        DateTime U_TimeTo { get; set; }
        string U_TeamCode { get; set; }
    }

    /// <summary>Reasons lines (table DORBEFEN_OTR3); as a collection, the current line.</summary>
    public interface IOperationTimeRecordingReasons : IUDOChildBean, IEnumerable<IOperationTimeRecordingReasons>
    {
        int U_BaseLine { get; set; }
        string U_ReasonType { get; set; }
        string U_ReasonCode { get; set; }
        double U_Qty { get; set; }
        string U_Remarks { get; set; }
        /// <summary>The line's number (LineId).</summary>
        int U_LineNum { get; set; }
    }
}
