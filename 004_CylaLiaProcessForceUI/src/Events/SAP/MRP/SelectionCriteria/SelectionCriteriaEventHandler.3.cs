/*
 * Handles form type "65215". Before the form loads, it shows a status-bar message and cancels the
 * load when MrpTools.IsPOComponentFilled("") returns false. Before item "1" is pressed, it stores
 * GetOpenRecommendationData's result in the static
 * OrderRecommendationForm.OrderRecommendationDocNo.
 */
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]
    internal class SelectionCriteriaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Passing false stops the load event, so the form does not open.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from form type "65215" reach these overrides.
            return itemEvent.FormTypeEx == "65215";
        }
    }
}
