/*
 * Hooks the MRP selection criteria form, type 65215. Before the form loads, it refuses to open
 * unless MrpTools reports the PO component as filled. Before item 1's press runs, it stores the
 * open order recommendation data in OrderRecommendationForm's static OrderRecommendationDocNo.
 */
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [Core.UI.Attributes.EnableEvent("65215")]
    internal class SelectionCriteriaEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent) => itemEvent.FormTypeEx == "65215";

        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
                OrderRecommendationForm.OrderRecommendationDocNo =
                    OrderRecommendationValidator.GetOpenRecommendationData();
        }

        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Cancelling the load event stops the form from opening, and the status bar
                // message shows the reason.
                SetBubbleEvent(false);
                return;
            }
        }
    }
}
