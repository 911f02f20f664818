/*
 * Fills the OcrCodeDS column of every row in the given UI data table with a single text made from
 * the non-empty values of U_OcrCode through U_OcrCode5. The values are taken in column order and
 * joined with "; ". The table is changed in place, one row at a time, and nothing is returned.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Native;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.DocumentExternal;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Gantt.ObjectWorker;
using CylaLia.ProcessForce.UI.Forms.Routing.Routing;
using System.Data;
using CylaLia.ProcessForce.API.Routing;
using CylaLia.ProcessForce.UI.DataProcessing;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms.Routing;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Styles.Titles;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.DI.Database.OrmMetadata;
using CylaLia.ProcessForce.Native.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The table must already have all six columns named here. The method reads them row by row
        /// and writes only to OcrCodeDS.
        /// </summary>
        public static void FillOcrCodesUnified(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Reset for each row so codes from the previous row never leak into this one.
                string ocrCodes = "";
                if (!String.IsNullOrEmpty(DT.GetValue("U_OcrCode", i)))
                {
                    ocrCodes += DT.GetValue("U_OcrCode", i);
                }
                if (!String.IsNullOrEmpty(DT.GetValue("U_OcrCode2", i)))
                {
                    // The separator is added only after something has already been collected, so
                    // the text never starts with "; " even when U_OcrCode is empty. For example,
                    // if U_OcrCode is empty, U_OcrCode2 is "A" and U_OcrCode3 is "B", the result
                    // is "A; B".
                    if (!String.IsNullOrEmpty(ocrCodes))
                    {
                        ocrCodes += "; " + DT.GetValue("U_OcrCode2", i);
                    }
                    else
                    {
                        ocrCodes += DT.GetValue("U_OcrCode2", i);
                    }
                }
                if (!String.IsNullOrEmpty(DT.GetValue("U_OcrCode3", i)))
                {
                    if (!String.IsNullOrEmpty(ocrCodes))
                    {
                        ocrCodes += "; " + DT.GetValue("U_OcrCode3", i);
                    }
                    else
                    {
                        ocrCodes += DT.GetValue("U_OcrCode3", i);
                    }
                }
                if (!String.IsNullOrEmpty(DT.GetValue("U_OcrCode4", i)))
                {
                    if (!String.IsNullOrEmpty(ocrCodes))
                    {
                        ocrCodes += "; " + DT.GetValue("U_OcrCode4", i);
                    }
                    else
                    {
                        ocrCodes += DT.GetValue("U_OcrCode4", i);
                    }
                }
                if (!String.IsNullOrEmpty(DT.GetValue("U_OcrCode5", i)))
                {
                    if (!String.IsNullOrEmpty(ocrCodes))
                    {
                        ocrCodes += "; " + DT.GetValue("U_OcrCode5", i);
                    }
                    else
                    {
                        ocrCodes += DT.GetValue("U_OcrCode5", i);
                    }
                }
                // When all five codes are empty, SetValue is skipped, so OcrCodeDS keeps whatever
                // value it already held instead of being cleared.
                if (!String.IsNullOrEmpty(ocrCodes))
                {
                    DT.SetValue("OcrCodeDS", i, ocrCodes);
                }
            }
        }
    }
}
