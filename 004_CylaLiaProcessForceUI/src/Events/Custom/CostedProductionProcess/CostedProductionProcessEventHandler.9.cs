/*
 * Closes forms of type DORBEFEN_CostedProductionProcess when the pressed item matches the OK
 * button ID from CostedRouteForm.Controls. HandleEvent filters events by form type, and
 * OnItemPressedAfter then closes the form where the press happened.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        [LogException(LogLevel.Warning)]
        [Log(AttributeExclude = true)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The ID comes from the costed route form's controls, so this form must give its
                // OK button that same item ID or it never closes.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogException(LogLevel.Warning)]
        [Log(AttributeExclude = true)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
