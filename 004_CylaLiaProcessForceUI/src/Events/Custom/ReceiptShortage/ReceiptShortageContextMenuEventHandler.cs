/*
 * Opens the receipt shortage details form from the receipt shortage form's context menu. After a
 * details menu entry is clicked, it reads the item code from the chosen grid row and stores it in
 * FormDataHolder under the details form's key. It then dispatches and loads that form, and the
 * before-click hook does nothing.
 */
using System;
using System.Data;
using CylaLia.Core.Application;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.License.Client;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.DataAccesLayer;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionProcess;
using CylaLia.ProcessForce.UI.Forms.FormData;
using CylaLia.ProcessForce.UI.Forms.FormServices;
using CylaLia.ProcessForce.UI.Tools.Productions;
using SAPbobsCOM;
using SAPbouiCOM;
using Application = CylaLia.Core.Application.Application;


namespace CylaLia.ProcessForce.UI.Events.Custom.ReceiptShortage
{
    [EnableEvent("DORBEFEN_ReceiptShortage")]
    internal class ReceiptShortageContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // A prefix match, so any menu UID that starts with this text opens the details form.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_ReceiptShortageDetails"))
            {
                var dataTable = menuEvent.CurrentForm.Items.Item("dataView").Specific as SAPbouiCOM.Grid;
                var data = dataTable.DataTable;
                // The row number is read from shared FormDataHolder state, so it must already be
                // stored under this form's key.
                var rowNum = FormDataHolder.GetResource("DORBEFEN_ReceiptShortage", "rowNumber");
                var itemCode = data.GetValue("ItemCode", rowNum);
                // Stored before the dispatch so the details form can read the item code while it
                // loads.
                FormDataHolder.SetResource(typeof(FormDataHolder), "DORBEFEN_ReceiptShortageDetails", "itemCode",
                    itemCode);
                var form = FormDispatcher.Dispatch("ReceiptShortageDetails");
                form.LoadForm(null);
            }
        }
    }
}
