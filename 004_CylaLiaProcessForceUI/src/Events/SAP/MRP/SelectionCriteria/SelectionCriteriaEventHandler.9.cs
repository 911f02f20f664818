/*
 * Handles events for forms of type "65215". Before the form loads, it cancels the load with a
 * status-bar message if MrpTools reports the component unfilled. Before item "1" is pressed, it
 * stores open recommendation data on OrderRecommendationForm.
 */
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormsDeclatarion.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Events.EventArgs;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]
    class SelectionCriteriaEventHandler : ApplicationItemEvent
    {
        public SelectionCriteriaEventHandler()
        {

        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs before the press is processed, so the static OrderRecommendationDocNo is
            // set before any later handling reads it.
            if (itemEvent.ItemUID == "1")
                OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
        }
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Setting the bubble flag to false stops the form load from going on.
                base.SetBubbleEvent(false);
                return;
            }
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx matches the type in the attribute are accepted.
            bool val = itemEvent.FormTypeEx == "65215";

            return val;
        }
    }
}
