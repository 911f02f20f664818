/*
 * Replaces link-arrow navigation in the grid of the "DORBEFEN_ActivRpt" form. Pressing the
 * CardName or Name link opens the business partner or contact form for the row's CardCode and
 * cancels the default link action.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;


namespace CylaLia.ProcessForce.UI.Events.SAP.ActivityReport
{
        [EnableEvent("DORBEFEN_ActivRpt")]
    public class ActivityReportEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ActivRpt";
        }


    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
        if (itemEvent.ColUID == "CardName")
        {
            SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;

            // Converts the visible grid row into a data table row index, which can differ when the
            // grid is sorted or grouped.
            int rowdt = grid.GetDataTableRowIndex(itemEvent.Row);
            string cardcode = grid.DataTable.GetValue("CardCode", rowdt).ToString().Trim();
            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_BusinessPartner, "", cardcode);

            // Setting bubble to false stops the default link handling from running after this
            // custom navigation.
            base.SetBubbleEvent(false);
        }
        if (itemEvent.ColUID == "Name")
        {
           SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;

           int rowdt = grid.GetDataTableRowIndex(itemEvent.Row);

           string contactid = grid.DataTable.GetValue("CntctID", rowdt).ToString().Trim();
           string cardcode = grid.DataTable.GetValue("CardCode", rowdt).ToString().Trim();
           // Opens the contact form keyed by the row's CardCode.
           ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_ContactWithCustAndVend, "", cardcode);
           base.SetBubbleEvent(false);
         }
        }

    }

}
