/*
 * Opens the receipt shortage details form when its context-menu entry is clicked, passing along
 * the item code of the right-clicked row. It reads the row number saved by the right-click event,
 * takes ItemCode from that row of the dataView grid's data table, stores it under the details
 * form's key, and then loads the details form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReceiptShortage
{
    [EnableEvent("DORBEFEN_ReceiptShortage")]
    class ReceiptShortageContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This is a prefix match, so any menu UID that begins with this string triggers the
            // lookup.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_ReceiptShortageDetails"))
            {
                var currentForm = menuEvent.CurrentForm;

                var mainGridDataTable = (currentForm.Items.Item("dataView").Specific as SAPbouiCOM.Grid)
                    .DataTable;

                var rowNumber = FormDataHolder.GetResource("DORBEFEN_ReceiptShortage", "rowNumber");

                var itemCode = mainGridDataTable.GetValue("ItemCode", rowNumber);

                FormDataHolder.SetResource("DORBEFEN_ReceiptShortageDetails", "itemCode", itemCode);

                // The item code is stored first so it is already in FormDataHolder when the
                // details form loads.
                FormDispatcher.Dispatch("ReceiptShortageDetails").LoadForm();
            }
        }
    }
}
