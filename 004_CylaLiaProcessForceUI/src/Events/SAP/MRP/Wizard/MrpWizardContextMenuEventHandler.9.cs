/*
 * Before context menu item 5942 runs, this handler copies each DocEntry row of the form's ORCM
 * data source into the order recommendation form's shared list and flags that form as started from
 * the MRP wizard. If the first row has no DocEntry, it shows a status message and cancels the
 * click instead.
 */
using System;
using System.Data;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [EnableEvent(menuId: "65200")]
    class MrpWizardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5942")
            {
                DBDataSource ds = menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORCM");
                //Validates if DataSource contains DocEntry
                if (String.IsNullOrEmpty(ds.GetValue("DocEntry", 0)) == false)
                {
                    // Only row 0 was checked, and each row's DocEntry goes through
                    // Convert.ToInt32, so every row must hold a number.
                    for (int i = 0; i < ds.Size; i++)
                    {
                        OrderRecommendationForm.OrderRecommendationDocNo.Add(new ProcessedOrderRecommendation { DocumentId = Convert.ToInt32(ds.GetValue("DocEntry", i)) });
                    }
                    OrderRecommendationForm.IsExecutedFromMrpWizard = true;
                }
                else//disable creating order recommendation
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_SaveRecommendationMustBeClickedFirstError");
                    // Passing false stops the menu action from running, so no order recommendation
                    // is created.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
