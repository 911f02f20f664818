/*
 * Intercepts a context menu click before its default action runs; for the create-order menu it
 * copies every row's DocEntry from the form's ORCM data source into OrderRecommendationForm's
 * static state and sets its MRP wizard flag, or blocks the click when none exists.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Planner.Helpers;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using System;
namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent("65200")]
    internal class MrpWizardContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5942") // Create order
            {
                var dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");
                var docEntryAsString = dbDataSource.GetValue("DocEntry", 0);
                // Only row 0 is checked; if it is empty, no row is read.
                var docEntryIsProvided = !String.IsNullOrEmpty(docEntryAsString);
                if (docEntryIsProvided)
                {
                    // Adds one entry per data source row, so a Size of 3 gives three entries,
                    // appended to whatever the list already holds; Convert.ToInt32 throws on a
                    // non-numeric value.
                    for (int i = 0; i < dbDataSource.Size; i++)
                    {
                        OrderRecommendationForm.OrderRecommendationDocNo.Add
                        (
                            new ProcessedOrderRecommendation()
                            {
                                DocumentId = Convert.ToInt32(dbDataSource.GetValue("DocEntry", i))
                            }
                        );
                    }
                    OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                    // False keeps the menu's default action from running.
                    SetBubbleEvent(false);
                }
            }
        }
        /// <summary>
        /// Nothing runs after the click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
