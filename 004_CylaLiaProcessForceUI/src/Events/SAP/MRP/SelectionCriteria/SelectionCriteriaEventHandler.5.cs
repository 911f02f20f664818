/*
 * Reacts to item events on forms of type "65215". Before the form loads, it checks
 * MrpTools.IsPOComponentFilled and, if that is false, shows a status-bar message and passes false
 * to SetBubbleEvent. Before item "1" is pressed, it records open recommendation data for
 * OrderRecommendationForm.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]
    class SelectionCriteriaEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public SelectionCriteriaEventHandler() { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // This is stored in a static field, so the value is shared by all
                // OrderRecommendationForm code rather than held per instance.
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
            // Matches the same form type that the EnableEvent attribute names.
            return itemEvent.FormTypeEx == "65215";
        }
    }
}
