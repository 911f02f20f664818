/*
 * Runs before a context menu click on the form type named in the attribute, acting only on menu
 * 5942: it appends every DocEntry row of the ORCM data source to OrderRecommendationForm's static
 * list and raises its wizard flag, or cancels the click when nothing is saved yet.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent("65200")]
    [LogLevelSpecification(LoggingLevel.Debug)]
    internal class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5942")
            {
                DBDataSource ORCM = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");

                // Only row 0 is checked; an empty DocEntry there counts as unsaved.
                if (!string.IsNullOrEmpty(ORCM.GetValue("DocEntry", 0)))
                {
                    for (int i = 0; i < ORCM.Size; i++)
                    {
                        // Entries are appended without clearing or deduplicating earlier ones.
                        OrderRecommendationForm.OrderRecommendationDocNo.Add(new Tools.Validators.ProcessedOrderRecommendation
                        {
                            DocumentId = Convert.ToInt32(ORCM.GetValue("DocEntry", i))
                        });
                    }
                    OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                    // Setting bubble to false stops the menu command from running.
                    base.SetBubbleEvent(false);
                    return;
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
