/*
 * Closes a DORBEFEN_CostedProductionProcess form once its OK button is pressed. HandleEvent limits
 * the handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Standard;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute.CostedRouteForm;
using Controls = CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute.CostedRouteForm.Controls;
namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item are ignored. The OK button's ID comes from
            // CostedRouteForm's Controls, so the two forms must share that ID.
            if (itemEvent.ItemUID.Equals(Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();

            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }


    }
}
