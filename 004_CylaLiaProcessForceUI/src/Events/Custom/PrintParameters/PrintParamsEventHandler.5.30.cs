/*
 * Handles print, print-data and edit-report events before they run: each handler derives a form
 * identifier and, when it is in InternalData.PrintableFormTypes, sets the shared static flag
 * PreventPrinting.active to true. This class only sets the flag and never clears it. The
 * choose-from-list and right-click handlers do nothing.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Controllers;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Controllers.ResourcePlannerImproved;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Controllers.Reports;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.Core.UI;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        override public void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Prefers the extended form type; when it is null, it falls back to FormType's string
            // form, so both kinds of identifier are checked against the same set.
            var itemID = (itemEvent.FormTypeEx != null) ? itemEvent.FormTypeEx : itemEvent.FormType.ToString();
            // Forms not in the set return early and leave the flag as it was.
            if (!InternalData.PrintableFormTypes.Contains(itemID)) return;
            PreventPrinting.active = true;

        }
        override public void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var itemID = (itemEvent.FormTypeEx != null) ? itemEvent.FormTypeEx : itemEvent.FormType.ToString();
            if (!InternalData.PrintableFormTypes.Contains(itemID)) return;
            PreventPrinting.active = true;
        }

        override public void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var itemID = (itemEvent.FormTypeEx != null) ? itemEvent.FormTypeEx : itemEvent.FormType.ToString();
            if (!InternalData.PrintableFormTypes.Contains(itemID)) return;
            PreventPrinting.active = true;
        }

        /// <summary>
        /// Empty override, so choose-from-list events get no handling here.
        /// </summary>
        override public void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        override public void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }


    }
}
