/*
 * Registered through the EnableEvent attribute, the handler offers static helpers for a technology
 * form. SetTechInstructionsIntoUDS writes the instruction text held in one user data source into
 * the routing row whose code matches another user data source, then pushes that row back to the
 * "Routings" matrix. The three Fill methods each walk a data table and write a name for every row
 * that has a word code.
 */
using System;
using System.Data;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Aspects.Serialization;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        //Public
        public static bool SetTechInstructionsIntoUDS(SAPbouiCOM.Form frm)
        {
            bool ret = false;
            try
            {
                SAPbouiCOM.UserDataSource uds = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                SAPbouiCOM.UserDataSource uds_rtg = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                SAPbouiCOM.DBDataSource dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                SAPbouiCOM.Matrix mx = (SAPbouiCOM.Matrix)frm.Items.Item("Routings").Specific;
                string rtg_code = uds_rtg.Value.Trim(); int i = 0; int j = 0;
                // The loop leaves i at the first matching row index, or at dbds.Size when none
                // match. For example, with 3 rows and a match at index 1, i is 1; with no match, i
                // is 3 and the update is skipped.
                for (j = 0; j < dbds.Size; j++)
                {
                    if (dbds.GetValue("U_RtgCode", j).Trim() == rtg_code)
                        break;
                    else
                        i++;
                }
                if (i != dbds.Size)
                {
                    // The matrix is read into the data source at this offset before the value is
                    // set, then written back. Matrix rows are 1-based, so row index i maps to line
                    // i + 1. The offset is then reset to 0.
                    dbds.Offset = i;
                    mx.GetLineData(i + 1);
                    dbds.SetValue("U_TechInstructions", i, uds.Value.Trim().ToString());
                    mx.SetLineData(i + 1);
                    dbds.Offset = 0;
                }
                // Returns true even when no routing matched; only an exception, such as a missing
                // data source or item, yields false.
                ret = true;

            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
        public static void FillWordCodesNamesOperation(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode",i);
                // Rows with an empty word code keep their existing WordName.
                if (!string.IsNullOrEmpty(WordCode))
                {
                    string WordName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }
        public static void FillWordCodesNamesResources(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode",i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    string WordName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }
        public static void FillWordCodesNamesIOProp(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode",i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    string WordName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }
    }
}
