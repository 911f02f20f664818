/*
 * Closes a form whose FormTypeEx is "DORBEFEN_CostedProductionProcess" when its item matching
 * CostedRouteForm.Controls.OkButton is pressed, with HandleEvent restricting accepted item events
 * to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [LogAspect]
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item fall through and leave the form open.
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
