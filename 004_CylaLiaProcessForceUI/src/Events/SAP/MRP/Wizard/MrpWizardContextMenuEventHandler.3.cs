/*
 * Handles context-menu clicks on form type 65200. Before menu 5942 runs, it copies each DocEntry
 * from the form's ORCM data source into the order recommendation form's static list and sets that
 * form's MRP-wizard flag. If the first row has no DocEntry, it shows an error and cancels the menu
 * action instead. The after-click handler only defers to the base class.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Form;
using CylaLia.Core.UI.Forms.SAP;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [CylaLia.Core.UI.Attributes.EnableEvent("65200")]
    class MrpWizardContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5942")
                {
                    var oRCM = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");
                    // Only the first row is checked before every row is converted, so a non-empty
                    // first DocEntry is the precondition for the loop.
                    if (!string.IsNullOrEmpty(oRCM.GetValue("DocEntry", 0)))
                    {
                        // Entries are appended to the existing static list rather than replacing
                        // it; an ORCM size of 3 adds three entries.
                        for (int i = 0; i < oRCM.Size; i++)
                            OrderRecommendationForm.OrderRecommendationDocNo.Add(new ProcessedOrderRecommendation { DocumentId = Convert.ToInt32(oRCM.GetValue("DocEntry", i)) });
                        OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                        return;
                    }
                    else
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                        // Cancelling the bubble keeps the menu's default action from running.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
