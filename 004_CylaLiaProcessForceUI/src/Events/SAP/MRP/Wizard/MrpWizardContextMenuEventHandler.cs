/*
 * Runs before a context-menu click: for one menu ID it copies the form's ORCM DocEntry values into
 * OrderRecommendationForm's static list and sets its wizard flag, or cancels the click with a
 * status-bar message.
 */
using System;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.Core.Data;
    using UI.Forms.Custom.MRP.OrderRecommendation;
    using Core.UI.Attributes;

    using SAPbouiCOM;
    using Tools.Validators;

    using Core.UI.Tools;

    [EnableEvent("65200")]
    class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5942")
            {
                var orderRecommendSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");
                // Only row 0 is checked; an empty DocEntry there means nothing is saved yet, so
                // nothing is queued.
                if (!string.IsNullOrEmpty(orderRecommendSource.GetValue("DocEntry" ,0)))
                {
                    for (int i = 0; i < orderRecommendSource.Size; i++)
                    {
                        // Convert.ToInt32 throws on a non-numeric DocEntry, and the static list is
                        // appended to without being cleared.
                        OrderRecommendationForm.OrderRecommendationDocNo.Add(new ProcessedOrderRecommendation() { DocumentId = Convert.ToInt32(orderRecommendSource.GetValue("DocEntry", i)) });
                    }
                    OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                }
                else
                {
                    StatusBarTools.DisplayMessage($"DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                    // Cancels the menu click so it goes no further.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

    }
}
