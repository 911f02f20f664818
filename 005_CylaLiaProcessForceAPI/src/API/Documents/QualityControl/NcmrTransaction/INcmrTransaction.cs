using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction
{
    /// <summary>
    /// Non-conforming material report (UDO DORBEFEN_NcmrTrans, document table DORBEFEN_ONTR): the
    /// quality control test it comes from, its status dates and the actions taken.
    /// </summary>
    public partial interface INcmrTransaction : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        int U_NcmrNo { get; set; }
        int U_QcTestNo { get; set; }
        string U_NcmrCrtCode { get; set; }
        string U_Status { get; set; }
        DateTime? U_Created { get; set; }
        DateTime? U_Started { get; set; }
        DateTime? U_OnHold { get; set; }
        DateTime? U_Closed { get; set; }
        string U_Remarks { get; set; }
        string U_CorrAction { get; set; }
        string U_ContAction { get; set; }
        string U_RecAction { get; set; }
        string U_PurItems { get; set; }
        string U_ManItems { get; set; }
        string U_RetItems { get; set; }
        string U_Notes { get; set; }
    }
}
