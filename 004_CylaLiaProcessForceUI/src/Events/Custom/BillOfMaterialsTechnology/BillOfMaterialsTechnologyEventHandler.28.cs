/*
 * Fills each row's WordName in a SAPbouiCOM data table from the row's U_WordCode, using a
 * technology lookup, as one part of the partial handler class enabled for the DORBEFEN_OBOMTech
 * event.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormManagers;
using CylaLia.Core.UI.IO;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Specialized;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrders;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.UI.Code;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
   
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Changes the passed table in place and returns nothing, so the table needs both the
        /// U_WordCode and WordName columns.
        /// </summary>
        [Log]
        public static void FillWordCodesNamesIOProp(SAPbouiCOM.DataTable DT)
        {
            for (var row = 0; row < DT.Rows.Count; row++)
            {
                string v = DT.GetValue("U_WordCode", row);
                // Rows with a null or empty code are skipped, so their WordName keeps its earlier
                // value instead of being cleared.
                if (!string.IsNullOrEmpty(v))
                {
                    string wordName = ItemUtils.Technology.GetWordName("", v);
                    // The name goes back into the same row index the code was read from.
                    DT.SetValue("WordName", row, wordName);
                }
            }
        }
    }
}
