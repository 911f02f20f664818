/*
 * Handles events for form type 65215, selected by HandleEvent. Before item "1" is pressed, it
 * stores the open recommendation data in a static field on OrderRecommendationForm. Before the
 * form loads, it checks MrpTools.IsPOComponentFilled and, if that fails, shows a status message
 * and stops the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Common;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]

    class SelectionCriteriaEventHandler : ApplicationItemEvent
    {

        public SelectionCriteriaEventHandler()
        {
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The data is fetched in the before-phase, so it is already stored when the press is
            // processed.
            if (itemEvent.ItemUID == "1")
                OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Called only after the message is shown, so the user sees why the load stopped.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Must match the EnableEvent value, or no event reaches the handlers above.
            return itemEvent.FormTypeEx == "65215";
        }
    }
}
