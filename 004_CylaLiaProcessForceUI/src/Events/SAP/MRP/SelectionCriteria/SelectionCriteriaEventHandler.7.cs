/*
 * Reacts to item events on form type "65215". Before the form loads, it checks MrpTools for an
 * empty key and, if that check fails, shows a status-bar message and clears the bubble event.
 * Before item "1" is pressed, it stores open recommendation data on OrderRecommendationForm.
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
                // Written through the type name, so the value is shared by every form instance.
                OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type returns false, so the overrides above run only for this type.
            return itemEvent.FormTypeEx == "65215";
        }
    }
}
