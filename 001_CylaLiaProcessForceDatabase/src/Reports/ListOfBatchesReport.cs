/*
 * Describes the List of Batches report, placed under menu DORBEFEN_QCTREP like the batch-returns
 * and product-recall reports, with English layout entries that both point at
 * PF_List_Of_Batches_EN.rpt.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Database.Reports
{
  public class ListOfBatchesReport : ReportLayoutInfo
  {
    public ListOfBatchesReport()
    {
      MenuUID = "DORBEFEN_QCTREP";
      ReportTypeName = "List of Batches";
      Reportlayouts = new List<DocumentLayoutInfo>();
      Reportlayouts.Add(new DocumentLayoutInfo("List of Batches",
        "UI\\Reports\\PF_List_Of_Batches_EN.rpt", true, BoLanguages.ln_English));
      Reportlayouts.Add(new DocumentLayoutInfo("List of Batches",
        "UI\\Reports\\PF_List_Of_Batches_EN.rpt", true, BoLanguages.ln_English));
    }
  }
}
