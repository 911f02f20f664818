/*
 * Copies technology-instruction text from a form's user data source into the routing row with the
 * matching code, and fills word names for word codes in data tables. The routing method finds the
 * row by code in the DB data source, then passes that row through the Routings matrix so the edit
 * shows on screen. The three fill methods run the same lookup on each row of a given DataTable.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        
        public static bool SetTechInstructionsIntoUDS(Form frm)
        {
            bool res = false;
            try
            {
                UserDataSource usrdsTI = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                UserDataSource usrdsRtgInProp = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                DBDataSource dbdsOPR1 = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                SAPbouiCOM.Matrix mtxRtg = (SAPbouiCOM.Matrix)frm.Items.Item("Routings").Specific;

                string stRtg = usrdsRtgInProp.Value.Trim();

                // This counts the rows passed before a match. It equals Size when no row has the
                // routing code; for example, with Size 3 and a match in the second row it ends at
                // 1.
                int intRtgMatr = 0;
                for (int i = 0; i < dbdsOPR1.Size; i++)
                {
                    if (dbdsOPR1.GetValue("U_RtgCode", i).Trim() == stRtg)
                    {
                        break;
                    }
                    else
                    {
                        intRtgMatr++;
                    }
                }
                // Matrix lines are 1-based and data source rows are 0-based, hence the +1.
                // GetLineData loads the line into the data source before the write, SetLineData
                // pushes it back, and Offset is then reset to 0.
                if (intRtgMatr != dbdsOPR1.Size)
                {
                    dbdsOPR1.Offset = intRtgMatr;
                    mtxRtg.GetLineData(intRtgMatr + 1);
                    dbdsOPR1.SetValue("U_TechInstructions", intRtgMatr, usrdsTI.Value.Trim().ToString());
                    mtxRtg.SetLineData(intRtgMatr + 1);
                    dbdsOPR1.Offset = 0;
                }
                // True is returned even when no routing matched; only an exception gives false.
                res = true;
            }
            catch (System.Exception )
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Rows whose U_WordCode is null or empty keep their WordName unchanged.
        /// </summary>
        public static void FillWordCodesNamesOperation(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; ++i)
            {
                var WordCode = (string)DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    var WordName = Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }

        }

        /// <summary>
        /// This is the same lookup for each row as the operation variant.
        /// </summary>
        public static void FillWordCodesNamesResources(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; ++i)
            {
                var WordCode = (string)DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    var WordName = Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }

        }

        /// <summary>
        /// This is the same lookup for each row, applied here to an input/output property table.
        /// </summary>
        public static void FillWordCodesNamesIOProp(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; ++i)
            {
                var WordCode = (string)DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    var WordName = Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }
    }
}
