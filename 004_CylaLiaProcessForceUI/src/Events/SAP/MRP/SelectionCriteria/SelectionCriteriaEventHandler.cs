/*
 * Reacts to events from form type "65215". Before the form loads, it cancels the load and shows a
 * status bar message unless MrpTools reports the component check passed. Before item "1" is
 * pressed, it stores open recommendation data in a static field on OrderRecommendationForm.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]
    internal class SelectionCriteriaEventHandler : ApplicationItemEvent
    {
        public SelectionCriteriaEventHandler() : base()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The value goes into a static field, so OrderRecommendationForm can read it after
                // this handler returns.
                OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(string.Empty))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Turning off bubbling cancels the load, so the form never opens.
                this.SetBubbleEvent(false);
                return;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This uses the same form type string as the EnableEvent attribute.
            bool handledEvent = itemEvent.FormTypeEx == "65215";
            return handledEvent;
        }
    }
}
