/*
 * Handles item events for form type "65215". Before item "1" is pressed, it stores open
 * recommendation data on OrderRecommendationForm. Before the form loads, it shows a status-bar
 * message and passes false to SetBubbleEvent when MrpTools.IsPOComponentFilled("") returns false.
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
        public SelectionCriteriaEventHandler()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The result goes into a field accessed through the OrderRecommendationForm type
                // itself, so it is shared state rather than per form instance.
                if (itemEvent.ItemUID == "1")            
                    OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
            }
            catch { throw; }       
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!MrpTools.IsPOComponentFilled(""))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                    // False is set only on the failed check, so a form whose component check
                    // passes loads without interference.
                    SetBubbleEvent(false);
                }
            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {                             
                // Same form type string as the EnableEvent attribute; events from other forms
                // return false here.
                return itemEvent.FormTypeEx == "65215";
            }
            catch { throw; }
        }
    }
}
