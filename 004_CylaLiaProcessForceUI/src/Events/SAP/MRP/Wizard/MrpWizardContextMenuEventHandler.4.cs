/*
 * Handles context-menu clicks on forms registered under "65200". Before menu "5942" runs, it
 * copies every DocEntry row of the form's ORCM data source into OrderRecommendationForm's static
 * list and marks that form as started from the MRP wizard. If the first row has no DocEntry, it
 * shows a status-bar message and cancels the click instead.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.Tools.Validators;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent("65200")]
    class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {

        [Log(Level = LogLevel.Debug)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5942")
                {   

                    DBDataSource ORCMDS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");

                    // Only row 0 is checked, so a filled first row lets every row through,
                    // including later rows whose DocEntry is empty.
                    if (!String.IsNullOrEmpty(ORCMDS.GetValue("DocEntry", 0)))
                    {
                        for (int i = 0; i < ORCMDS.Size; i++)
                        {
                            // Convert.ToInt32 throws on a non-numeric value, and the catch below
                            // passes that exception on.
                            OrderRecommendationForm.OrderRecommendationDocNo.Add(new ProcessedOrderRecommendation { DocumentId = Convert.ToInt32(ORCMDS.GetValue("DocEntry", i)) });
                        }
                        OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                        // Passing false stops the menu action from going on after this handler.
                        SetBubbleEvent(false);
                    }

                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace kept.
                throw;
            }
        }

        [Log(Level = LogLevel.Debug)]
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
