/*
 * Closes a DORBEFEN_CostedProductionProcess form once the item pressed on it matches the OK button
 * UID; HandleEvent limits handling to that form type.
 */
using CylaLia.Core.UI.Events;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The UID comes from the costed route form's controls, so this form must use the same
            // item UID for its OK button or it will never close here.
            if (itemEvent.ItemUID.Equals(Forms.Custom.CostedRoute.CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
