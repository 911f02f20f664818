/*
 * Intercepts menu 5942 on the MRP wizard form, type 65200, before the menu action runs. When the
 * ORCM data source has a saved first row, it appends each row's DocEntry to
 * OrderRecommendationForm.OrderRecommendationDocNo and sets IsExecutedFromMrpWizard. Otherwise it
 * cancels the menu action and shows a message asking for the recommendation to be saved first.
 */
using System;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [Core.UI.Attributes.EnableEvent("65200")]
    internal class MrpWizardContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5942")
            {
                var dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");
                // Only row 0 is checked for a saved DocEntry. The loop then converts every row,
                // and a non-numeric value in any row would throw from Convert.ToInt32, which
                // nothing here catches.
                if (!string.IsNullOrEmpty(dbDataSource.GetValue("DocEntry", 0)))
                {
                    for (var i = 0; i < dbDataSource.Size; i++)
                        OrderRecommendationForm.OrderRecommendationDocNo.Add(
                            new ProcessedOrderRecommendation
                            {
                                DocumentId = Convert.ToInt32(dbDataSource.GetValue("DocEntry", i))
                            });

                    OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                }
                else
                {
                    Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
