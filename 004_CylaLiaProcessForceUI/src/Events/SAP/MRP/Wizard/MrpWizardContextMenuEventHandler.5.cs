/*
 * When menu "5942" is clicked on the form type named in EnableEvent, the handler reads every row
 * of the ORCM data source. It adds each row's DocEntry as a ProcessedOrderRecommendation to the
 * static list on OrderRecommendationForm and sets that form's IsExecutedFromMrpWizard flag. If row
 * 0 has no DocEntry, it shows a status bar error and calls SetBubbleEvent(false). The after-click
 * handler does nothing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent("65200")]
    internal class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5942")
                {
                    var documentSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");

                    // Only row 0 is checked; the other rows are converted without this test.
                    if (!string.IsNullOrEmpty(documentSource.GetValue("DocEntry", 0)))
                    {
                        // One entry is added per row, so a Size of 3 adds three items to whatever
                        // the list already holds.
                        for (var i = 0; i < documentSource.Size; i++)
                        {
                            var recommendation = Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.OrderRecommendationDocNo;
                            var processStatus = new ProcessedOrderRecommendation()
                            {
                                DocumentId = Convert.ToInt32(documentSource.GetValue("DocEntry", i))
                            };

                            recommendation.Add(processStatus);
                        }

                        // The flag is set only after all ids are added, and never when row 0 is
                        // empty.
                        Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.IsExecutedFromMrpWizard = true;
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


        [PostSharp.Patterns.Diagnostics.Log]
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
