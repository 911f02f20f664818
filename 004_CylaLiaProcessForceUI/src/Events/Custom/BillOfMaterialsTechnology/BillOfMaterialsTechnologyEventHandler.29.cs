/*
 * Copies technology instructions from a form's user data source into the matching routing row, and
 * fills the WordName column of data tables from each row's word code. The instruction method finds
 * the row in "@DORBEFEN_BOM11" whose U_RtgCode equals the value of "RtgInPrpDS", writes the text,
 * then pushes that row to the "Routings" matrix. The three word-code methods share one loop and
 * differ only in name.
 */
using System;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public static bool SetTechInstructionsIntoUDS(SAPbouiCOM.Form frm)
        {
            try
            {
                UserDataSource usourceT = frm.DataSources.UserDataSources.Item("RtgTInstDS");   
                UserDataSource usourceP = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                DBDataSource dbsource = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                SAPbouiCOM.Matrix mtx = ((SAPbouiCOM.Matrix)(frm.Items.Item("Routings").Specific));
                string RowCode = usourceP.Value.Trim();
                int i = 0;
                // Leaves i at the first matching row, or at Size when none matches; e.g. Size 3
                // with a match in row 1 gives i = 1.
                for (int j = 0; j < dbsource.Size; j++)
                {
                    string temp = dbsource.GetValue("U_RtgCode", j);
                    if (temp.Trim() == RowCode)
                        break;
                    else i++;
                }
                // With no match nothing is written, yet the method still returns true.
                if (i != dbsource.Size)
                {

                    dbsource.Offset = i;
                    // Matrix rows are 1-based, so data source row i is matrix row i + 1; loading
                    // the row first keeps its other on-screen edits before SetLineData writes it
                    // back.
                    mtx.GetLineData(i + 1);

                    dbsource.SetValue("U_TechInstructions",i, usourceT.Value.Trim().ToString());
                    mtx.SetLineData(i + 1);
                    // Resets the offset so later reads start from the first row.
                    dbsource.Offset = 0;
                }

            }
            catch (Exception)
            {
                // Any failure, such as a missing data source or item ID, returns false; writes
                // made before it stay.
                return false;
            }
            return true;
        }

        public static void FillWordCodesNamesOperation(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Rows with an empty code keep their existing WordName.
                string U_WordCode = DT.GetValue("U_WordCode", i);
                if(!string.IsNullOrEmpty(U_WordCode))
                {
                    string W_Name = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", U_WordCode);    
                    DT.SetValue("WordName", i, W_Name);
                }
            }
            
        }

        public static void FillWordCodesNamesResources(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string U_WordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(U_WordCode))
                {
                    string W_Name = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", U_WordCode);
                    DT.SetValue("WordName", i, W_Name);
                }
            }
        }
        public static void FillWordCodesNamesIOProp(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string U_WordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(U_WordCode))
                {
                    string W_Name = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", U_WordCode);
                    DT.SetValue("WordName", i, W_Name);
                }
            }
        }
    }
}
