/*
 * Builds one combined distribution-rule string per row of a SAPbouiCOM DataTable and writes it
 * back into that row. For each row, the non-empty values of U_OcrCode through U_OcrCode5 are
 * joined in that order with "; " and stored in OcrCodeDS. The method is static and changes only
 * the table it is given, in place.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        #region Trigger
        /// <summary>
        /// Returns nothing; the caller sees the result only through the updated OcrCodeDS cells of
        /// DT.
        /// </summary>
        public static void FillOcrCodesUnified(SAPbouiCOM.DataTable DT) 
        {
            // A table with zero rows makes this loop do nothing.
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Reset for every row so that codes from one row never carry into the next.
                string OcrCodeUnified = "";
                //dla Ocr Code
                if (DT.GetValue("U_OcrCode", i) != null && !string.IsNullOrEmpty(DT.GetValue("U_OcrCode", i).ToString()))
                {
                    OcrCodeUnified += DT.GetValue("U_OcrCode", i);
                }
                if (DT.GetValue("U_OcrCode2", i) != null && !string.IsNullOrEmpty(DT.GetValue("U_OcrCode2", i).ToString()))
                {
                    // The separator is added only after an earlier code was kept, so empty leading
                    // columns leave no stray "; ". For example, empty, "A", empty, "B", empty
                    // gives "A; B".
                    if (!string.IsNullOrEmpty(OcrCodeUnified))
                    {
                        OcrCodeUnified += "; " + DT.GetValue("U_OcrCode2", i);
                    }
                    else 
                    {
                        OcrCodeUnified += DT.GetValue("U_OcrCode2", i);                    
                    }
                }
                if (DT.GetValue("U_OcrCode3", i) != null && !string.IsNullOrEmpty(DT.GetValue("U_OcrCode3", i).ToString()))
                {
                    if (!string.IsNullOrEmpty(OcrCodeUnified))
                    {
                        OcrCodeUnified += "; " + DT.GetValue("U_OcrCode3", i);
                    }
                    else
                    {
                        OcrCodeUnified += DT.GetValue("U_OcrCode3", i);
                    }
                }
                if (DT.GetValue("U_OcrCode4", i) != null && !string.IsNullOrEmpty(DT.GetValue("U_OcrCode4", i).ToString()))
                {
                    if (!string.IsNullOrEmpty(OcrCodeUnified))
                    {
                        OcrCodeUnified += "; " + DT.GetValue("U_OcrCode4", i);
                    }
                    else
                    {
                        OcrCodeUnified += DT.GetValue("U_OcrCode4", i);
                    }
                }
                if (DT.GetValue("U_OcrCode5", i) != null && !string.IsNullOrEmpty(DT.GetValue("U_OcrCode5", i).ToString()))
                {
                    if (!string.IsNullOrEmpty(OcrCodeUnified))
                    {
                        OcrCodeUnified += "; " + DT.GetValue("U_OcrCode5", i);
                    }
                    else
                    {
                        OcrCodeUnified += DT.GetValue("U_OcrCode5", i);
                    }
                }
                // A row whose five columns are all null or empty skips the write, so its OcrCodeDS
                // keeps its previous value instead of being cleared.
                if (!string.IsNullOrEmpty(OcrCodeUnified))
                {
                    DT.SetValue("OcrCodeDS", i, OcrCodeUnified);
                }
            }
            
        }
        #endregion
    }
}
