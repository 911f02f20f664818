/*
 * Describes the Product Recall report for the report framework, under menu DORBEFEN_QCTREP, with
 * one English layout read from a relative .rpt path.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Database.Reports
{
  public class ProductRecallReport : ReportLayoutInfo
  {
    public ProductRecallReport()
    {
      MenuUID = "DORBEFEN_QCTREP";
      ReportTypeName = "Product Recall";
      Reportlayouts = new List<DocumentLayoutInfo>();
      Reportlayouts.Add(new DocumentLayoutInfo("Product Recall",
        "UI\\Reports\\PF_Product_Recall_Report_EN.rpt", true, BoLanguages.ln_English));
    }
  }
}
