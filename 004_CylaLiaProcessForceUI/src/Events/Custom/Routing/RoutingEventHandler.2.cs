/*
 * Writes a display name for each row of a UI data table into its rscNamCol column, found from the
 * row's U_RscCode resource code, as a static helper on a handler bound to the DORBEFEN_Routing
 * event.
 */
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Tools;
using System;
using CylaLia.ProcessForce.API.Global.Properties;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.Models.Markers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Tools;
using CylaLia.ProcessForce.Forms.Controls;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Tools.Menus;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.TableDefinitions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    /// <summary>
    /// Event handler dla Routing
    /// </summary>
    internal class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The table must have both the U_RscCode and rscNamCol columns; an empty table changes
        /// nothing.
        /// </summary>
        public static void FillResourceNames( SAPbouiCOM.DataTable DT)
        { 
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string resCode = DT.GetValue("U_RscCode", i);

                // Rows with a null or empty code are skipped and keep their existing rscNamCol
                // value.
                if (!String.IsNullOrEmpty(resCode))
                {
                    // Each non-empty row makes its own lookup call, always with an empty first
                    // argument.
                    string resName = ItemUtils.Technology.GetResourceName("", resCode);
                    DT.SetValue("rscNamCol", i, resName);
                }
            }
        }
    }
}
