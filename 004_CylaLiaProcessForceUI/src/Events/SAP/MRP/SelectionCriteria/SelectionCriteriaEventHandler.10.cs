/*
 * Handles SAP UI events for form type 65215. Before the form loads, it cancels loading and shows a
 * status message when MrpTools.IsPOComponentFilled fails. Before item "1" is pressed, it stores
 * open recommendation data on OrderRecommendationForm.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.API.Tools.MRP;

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
            switch (itemEvent.ItemUID)
            {
                case "1":
                    // The value goes into a static member of OrderRecommendationForm, so that form
                    // can read it later.
                    OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
                    break;
                default:
                    break;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Setting bubble to false stops the form load from continuing.
                SetBubbleEvent(false);
                return;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only this form type is handled. It matches the EnableEvent attribute value.
            return itemEvent.FormTypeEx == "65215";
        }

    }
}
