/*
 * Before the platform handles a context-menu click on forms with ID "65200", item "5942" copies
 * every DocEntry in the form's ORCM data source into the order recommendation form's static list
 * and marks that form as opened from the MRP wizard. If the first row has no DocEntry, it shows a
 * status message instead and stops the click from going on.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent("65200")]
    internal class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5942")
                {
                    var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");

                    // Only row 0 is checked; an empty value blocks the click.
                    if (!String.IsNullOrEmpty(dataSource.GetValue("DocEntry", 0)))
                    {
                        for (int row = 0; row < dataSource.Size; row++)
                        {
                            // Each later row is converted with Convert.ToInt32, so an empty value
                            // there throws FormatException, which the catch rethrows.
                            OrderRecommendationForm.OrderRecommendationDocNo.Add(new ProcessedOrderRecommendation { DocumentId = Convert.ToInt32(dataSource.GetValue("DocEntry", row)) });
                        }
                        OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// No work happens after the click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
