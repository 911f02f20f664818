/*
 * Reacts to events on forms of type 65215, recording open recommendation data when item 1 is
 * pressed and blocking form load when the PO component check fails.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.Tools.Validators;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]
    internal class SelectionCriteriaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Assigned through the class name, so the value is shared rather than kept per
                // form instance.
                OrderRecommendationForm.OrderRecommendationDocNo =
                    OrderRecommendationValidator.GetOpenRecommendationData();
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Setting the bubble event to false cancels the load after the message is shown.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type reach the handlers above.
            return itemEvent.FormTypeEx == "65215";
        }
    }
}
