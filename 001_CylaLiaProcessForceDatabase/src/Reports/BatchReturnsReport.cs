/*
 * Describes the Batch Returns report for the report framework: the menu it appears under, its type
 * name, and one English layout file given as a relative .rpt path.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
 using SAPbouiCOM;

 namespace CylaLia.ProcessForce.Database.Reports
 {
   public class BatchReturnsReport : ReportLayoutInfo
   {
     public BatchReturnsReport()
     {
        MenuUID = "DORBEFEN_QCTREP";
        ReportTypeName = "Batch Returns";
         Reportlayouts = new List<DocumentLayoutInfo>();
         Reportlayouts.Add(new DocumentLayoutInfo("Batch Returns", 
           "UI\\Reports\\PF_Batch_Returns_Report_EN.rpt", true, BoLanguages.ln_English));
     }
   }
 }
