/*
 * Closes a DORBEFEN_CostedProductionProcess form when the pressed item is the OK button id defined
 * on CostedRouteForm. HandleEvent filters events to that form type, and the after-press handler
 * does the closing.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    /// <summary>
    /// Subscribes this handler to item events of the DORBEFEN_CostedProductionProcess form type only.
    /// </summary>
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        [LogMethod, MethodExecutionTrace]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any item other than the OK button is ignored.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();

                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the original stack trace is kept.
                throw;
            }

        }
        [LogMethod, MethodExecutionTrace]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The string comparison is case-sensitive, so a form type that differs only in case is
            // not handled.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
