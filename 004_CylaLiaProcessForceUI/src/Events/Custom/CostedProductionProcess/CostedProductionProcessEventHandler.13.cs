/*
 * Closes a "DORBEFEN_CostedProductionProcess" form after its OK button is pressed; HandleEvent
 * filters events to that form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form type is not checked again here, so this relies on HandleEvent having
                // filtered the events.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The string must equal the EnableEvent attribute value exactly, or this handler would
            // not match those events.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
