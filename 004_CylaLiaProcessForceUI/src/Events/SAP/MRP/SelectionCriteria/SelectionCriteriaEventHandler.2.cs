/*
 * Handles item events for form type "65215". HandleEvent limits handling to that form type. Before
 * the form loads, it checks MrpTools.IsPOComponentFilled and cancels the load when that check
 * fails. When item "1" is pressed, it saves the open recommendation data on
 * OrderRecommendationForm.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.Logging;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLog;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    [EnableEvent("65215")]
    internal class SelectionCriteriaEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude =true)]
        public SelectionCriteriaEventHandler() : base() { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item "1" triggers the lookup, and the value is assigned through the
                // OrderRecommendationForm type, so later reads of OrderRecommendationDocNo see the
                // last value fetched here.
                if (itemEvent.ItemUID == "1")
                    OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(!MrpTools.IsPOComponentFilled(""))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                    // Passing false stops the event from bubbling on, so the form load is
                    // cancelled after the status bar message is shown.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Handles only events whose FormTypeEx equals "65215", the same id given to
                // EnableEvent; any other form type returns false.
                var result = itemEvent.FormTypeEx == "65215";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
