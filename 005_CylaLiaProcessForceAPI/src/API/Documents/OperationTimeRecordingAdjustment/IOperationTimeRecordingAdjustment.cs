using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    /// <summary>Operation time recording adjustment (UDO DORBEFEN_OperTRecAdj, header DORBEFEN_OATR): corrections of recorded operation times.</summary>
    public interface IOperationTimeRecordingAdjustment : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        IOperationTimeRecordingAdjustmentLines Lines { get; }
        IOperationTimeRecordingAdjustmentReasons Reasons { get; }
        IOperationTimeRecordingAdjustmentEmployeeTimeRecords EmployeeTimeRecords { get; }
        /// <summary>Adds a line for each filled line of the operation time recording docEntry (see the implementation).</summary>
        void CreateAdjustmentFromOperationTimeRecordings(int docEntry);
        /// <summary>Adds a line for each filled line of the adjustment docEntry (see the implementation).</summary>
        void CreateAdjustmentFromOperationTimeRecordingsAdjustment(int docEntry);
    }

    /// <summary>The employees' times of the adjusted lines (table DORBEFEN_ATR2); as a collection, the current line.</summary>
    public partial interface IOperationTimeRecordingAdjustmentEmployeeTimeRecords : IUDOChildBean, IEnumerable<IOperationTimeRecordingAdjustmentEmployeeTimeRecords>
    {
        int U_BaseLine { get; set; }
        int U_EmplID { get; set; }
        DateTime U_DateFrom { get; set; }
        DateTime U_TimeFrom { get; set; }
        DateTime U_DateTo { get; set; }
        DateTime U_TimeTo { get; set; }
        string U_TeamCode { get; set; }
    }

    /// <summary>The adjusted times (table DORBEFEN_ATR1); as a collection, the current line.</summary>
    public partial interface IOperationTimeRecordingAdjustmentLines : IUDOChildBean, IEnumerable<IOperationTimeRecordingAdjustmentLines>
    {
        string U_RscCode { get; set; }
    }

    /// <summary>The scrap and rework reasons of the adjusted times (table DORBEFEN_ATR3); as a collection, the current line.</summary>
    public interface IOperationTimeRecordingAdjustmentReasons : IUDOChildBean, IEnumerable<IOperationTimeRecordingAdjustmentReasons>
    {
        int U_BaseLine { get; set; }
        string U_ReasonType { get; set; }
        string U_ReasonCode { get; set; }
        double U_Qty { get; set; }
        string U_Remarks { get; set; }
    }
}
