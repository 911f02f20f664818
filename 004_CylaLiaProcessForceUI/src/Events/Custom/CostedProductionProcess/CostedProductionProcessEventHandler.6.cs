/*
 * Closes forms of type DORBEFEN_CostedProductionProcess when their OK button is pressed.
 * HandleEvent limits the handler to that form type, so OnItemPressedAfter only compares the
 * pressed item's UID from those forms with CostedRouteForm.Controls.OkButton.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Presses on any other item of the form are ignored and leave it open.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // string.Equals compares ordinally and case-sensitively, so a form type that
                // differs only in letter case is not handled.
                var result = itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
                return result;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
