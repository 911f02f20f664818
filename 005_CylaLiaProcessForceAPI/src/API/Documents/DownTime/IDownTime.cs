/*
 * Declares the stored header fields of a down time document, one property per field of
 * DORBEFEN_ODTM. The DownTime class implements them, and another part of the interface adds the
 * reason lines.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.DownTime
{
    /// <summary>Down time (UDO DORBEFEN_DownTime, header DORBEFEN_ODTM).</summary>
    public partial interface IDownTime : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        DateTime U_DocDate { get; set; }
        string U_Remarks { get; set; }
        string U_Status { get; set; }
        int U_TechnicID { get; set; }
        int U_ReporterID { get; set; }
        int U_ClosedBy { get; set; }
        int U_MorDE { get; set; }
        /// <summary>
        /// The screen shows this value as the order number and leaves it blank when it is 0 or
        /// less.
        /// </summary>
        int U_MorDN { get; set; }
        string U_RscCode { get; set; }
        string U_OprCode { get; set; }
        int U_RscLine { get; set; }
        DateTime U_StartDate { get; set; }
        int U_StartTime { get; set; }
        DateTime U_EndDate { get; set; }
        int U_EndTime { get; set; }
    }
}
