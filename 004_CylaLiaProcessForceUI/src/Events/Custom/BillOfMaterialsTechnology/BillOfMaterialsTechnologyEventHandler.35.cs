/*
 * Copies a technology instruction text from a form's user data source into the routing row whose
 * U_RtgCode matches another user data source, then pushes that row back to the "Routings" matrix.
 * The other three methods each walk a data table and fill its WordName column from each row's
 * U_WordCode through ItemUtils.Technology.GetWordName. All the methods are static and share no
 * state.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns false if any step throws, for example when a named data source or item is absent
        /// from the form, and true otherwise, including when no row matches.
        /// </summary>
        public static Boolean SetTechInstructionsIntoUDS(Form frm)
        {
            try
            {
                UserDataSource TechInstructionsUDS = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                UserDataSource RtgInpropCodeUDS = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                DBDataSource oDBSrcTech = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");

                Matrix mMatrix = frm.Items.Item("Routings").Specific;
                string currentCode = RtgInpropCodeUDS.Value.Trim();
                // Counts rows until a match: with Size 3 and a match at index 1 it ends at 1,
                // while no match leaves it at 3, equal to Size, so nothing is written.
                int idxrow = 0;
                for (int i = 0; i < oDBSrcTech.Size; i++)
                {
                    if (oDBSrcTech.GetValue("U_RtgCode", i).Trim() == currentCode)
                    {
                        break;
                    }
                    idxrow++;
                }
                if (idxrow != oDBSrcTech.Size)
                {
                    oDBSrcTech.Offset = idxrow;
                    mMatrix.GetLineData(idxrow + 1);
                    oDBSrcTech.SetValue("U_TechInstructions", idxrow, TechInstructionsUDS.Value.Trim().ToString());
                    mMatrix.SetLineData(idxrow + 1);
                    // Returns the data source cursor to its first row.
                    oDBSrcTech.Offset = 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #region FillWordCodesNames

        /// <summary>
        /// Rows with an empty or null word code keep their existing WordName.
        /// </summary>
        public static void FillWordCodesNamesOperation(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordcode = DT.GetValue("U_WordCode", i);
                if (!String.IsNullOrEmpty(wordcode))
                {
                    string text = ItemUtils.Technology.GetWordName("", wordcode);
                    DT.SetValue("WordName", i, text);
                }
            }
        }

        public static void FillWordCodesNamesResources(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordcode = DT.GetValue("U_WordCode", i);
                if (!String.IsNullOrEmpty(wordcode))
                {
                    string text = ItemUtils.Technology.GetWordName("", wordcode);
                    DT.SetValue("WordName", i, text);
                }
            }
        }

        public static void FillWordCodesNamesIOProp(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordcode = DT.GetValue("U_WordCode", i);
                if (!String.IsNullOrEmpty(wordcode))
                {
                    string text = ItemUtils.Technology.GetWordName("", wordcode);
                    DT.SetValue("WordName", i, text);
                }
            }
        }

        #endregion FillWordCodesNames
    }
}
