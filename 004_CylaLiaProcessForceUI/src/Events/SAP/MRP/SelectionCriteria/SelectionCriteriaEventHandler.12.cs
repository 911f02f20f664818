/*
 * Handles events of form type 65215: pressing item "1" stores the open recommendation data on
 * OrderRecommendationForm, and the form load is cancelled with a status-bar message when MrpTools
 * reports the component as not filled.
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
    internal class SelectionCriteriaEventHandler:ApplicationItemEvent
    {
        public SelectionCriteriaEventHandler() { }
        
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Runs before the press is processed and stores the result in a static member of
                // OrderRecommendationForm.
                OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
            }
        }

         public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (false == MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Clearing the bubble flag stops the load event from going on.
                SetBubbleEvent(false);
                return;
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the form type also named in EnableEvent.
            return itemEvent.FormTypeEx == "65215";
        }
    }
}
