/*
 * Fills name columns of the form's "PerRes" data table from code columns, and handles the form's
 * after-resize event. Each Fill method passes a code column, a name column and one of the static
 * lookup methods to DataTableDbDataSourceTools. On resize, the shared restore-adjust helper reacts
 * first, and the resizer then lays out the form only when it is visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Runtime.CompilerServices;
using SAP = SAPbouiCOM;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Tools;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Forms.ForecastSC;
using CylaLia.ProcessForce.Gantt3;
using CylaLia.ProcessForce.Gantt.Model;
using CylaLia.ProcessForce.Gantt.Scheduling;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.Gantt3.Objects;
using CylaLia.Core.ProcessForceDI;
using CylaLia.ProcessForce.API.Tools.SQLGeneration;
using CylaLia.Core.DI;
using Edge = CylaLia.ProcessForce.API.Edge;
using CylaLia.ProcessForce.Gantt3.Forms.PO;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.UI.Events.Custom.General;
using CylaLia.Core.Helpers.Controls;
using CylaLia.ProcessForce.Gantt3.Tools;

using CylaLia.ProcessForce.Gantt3.Forms.CalendarCapacityControl;
using ProcessForce;
using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.Helpers.Forms.GridForm;
using CylaLia.ProcessForce.Forms.CalendarCapacityControl;
using CylaLia.ProcessForce.CostAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Pairs the "U_PrpCode" column with "PrpName", with GetResourcePropertyName as the lookup
        /// method.
        /// </summary>
        public static void FillResPropname(SAP.Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }



        public static string GetResourcePropertyName(string propertiesCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }
        /// <summary>
        /// Same pattern as FillResPropname, pairing "U_WordCode" with "U_WordName" through
        /// GetResourceWordName.
        /// </summary>
        public static void FillResWordName(SAP.Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode",
                                                                     "U_WordName", GetResourceWordName);
        }


        public static string GetResourceWordName(string wordCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", wordCode);
        }

       
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's DisableEventAfterResize flag is set, the handler stops here, so
            // neither the helper nor the resizer runs for this event.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var frm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // The helper has already seen the event, even for a hidden form; only the resizer's
            // layout pass is skipped then.
            if (frm.Visible)
            {
              formresizer.Resize(ref frm);
            }
        }
    }
}
