/*
 * Handles link-arrow clicks in the grid of forms of type DORBEFEN_ActivRpt. A click in the
 * CardName column opens the SAP Business One business partner form for the row's CardCode, and a
 * click in the Name column opens the contact form. HandleEvent limits events to that form type,
 * and the before-handler clears the bubble flag so the default link action does not run.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using BoEventTypes = SAPbouiCOM.BoEventTypes;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ActivityReport
{
    [EnableEvent("DORBEFEN_ActivRpt")]
 public class ActivityReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "CardName")
                {
                    var grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
                    // Maps the clicked grid row to its data-table row, so values come from the
                    // clicked record even when the grid order differs from the data table.
                    var row = grid.GetDataTableRowIndex(itemEvent.Row);
                    var businessPartnerCode = grid.DataTable.GetValue("CardCode", row).Trim().ToString();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_BusinessPartner, "", businessPartnerCode);
                    // Stops SAP's own link handling, so only the form opened above appears.
                    SetBubbleEvent(false);
                }

                if (itemEvent.ColUID == "Name")
                {
                    var grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
                    var row = grid.GetDataTableRowIndex(itemEvent.Row);
                    var businessPartnerCode = grid.DataTable.GetValue("CntctID", row).Trim().ToString();
                    var barCode= grid.DataTable.GetValue("CardCode", row).Trim().ToString();
                    // The contact form is opened keyed by the row's CardCode.
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_ContactWithCustAndVend, "",
                        barCode);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are left to other handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_ActivRpt";
        }


    }
}
