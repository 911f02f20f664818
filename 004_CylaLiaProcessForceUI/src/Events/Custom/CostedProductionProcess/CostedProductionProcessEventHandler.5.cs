/*
 * Closes a DORBEFEN_CostedProductionProcess form once its OK button has been pressed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess {

    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent {

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {

            // The match relies on this form's OK button having the UID defined in
            // CostedRouteForm.Controls; pressing any other item leaves the form open.
            if (itemEvent.ItemUID.Equals(UI.Forms.Custom.CostedRoute.CostedRouteForm.Controls.OkButton)) {
                itemEvent.CurrentForm.Close();
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
