/*
 * Before menu item 5942 runs, collects the DocEntry of every row in the form's ORCM data source
 * into a static list on OrderRecommendationForm and marks that form as opened from the MRP wizard.
 * If the first row has no DocEntry, it shows a status message and cancels the click instead.
 */
using System;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.UI.Tools.Translation;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.Validators;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent("65200")]
    class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5942")
            {
                var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");
                // Only row 0 decides the branch. Later rows go straight to Convert.ToInt32, which
                // throws on an empty or non-numeric value.
                if (!string.IsNullOrEmpty(dataSource.GetValue("DocEntry", 0)))
                {
                    for (int i = 0; i < dataSource.Size; i++)
                    {
                        OrderRecommendationForm.OrderRecommendationDocNo.Add(new ProcessedOrderRecommendation { DocumentId = Convert.ToInt32(dataSource.GetValue("DocEntry", i)) });
                    }

                    OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                    // Returning false as the bubble event stops the menu action from running.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Nothing happens after the click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
