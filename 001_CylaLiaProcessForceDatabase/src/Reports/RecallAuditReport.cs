/*
 * Describes the recall audit report, attached to menu PFQC7 rather than the DORBEFEN_QCTREP menu
 * used by the other reports, with one English layout file.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Database.Reports
{
  public class RecallAuditReport : ReportLayoutInfo
  {
    public RecallAuditReport()
    {
      MenuUID = "PFQC7";
      ReportTypeName = "Recall Audit356";
      Reportlayouts = new List<DocumentLayoutInfo>();
      Reportlayouts.Add(new DocumentLayoutInfo("Recall Audit552",
        "UI\\Reports\\PF_Recall_Audit_Report_EN.rpt", true, BoLanguages.ln_English));
    }
  }
}
