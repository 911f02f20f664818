/*
 * Opens the receipt shortage details form for the grid row that was right-clicked. When a clicked
 * menu UID starts with the details UID, it reads the row stored earlier under the shortage form's
 * rowNumber key. It then takes that row's ItemCode from the dataView grid and stores it for the
 * details form before loading that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceiptMaterialsShortage;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReceiptShortage
{
    [EnableEvent(formType)]
    internal class ReceiptShortageContextMenuEventHandler : ApplicationContextMenuEvent
    {
        private const string formType = "DORBEFEN_ReceiptShortage";
        private const string rowNumberKey = "rowNumber";
        private const string ReceiptShortageDetailsMenuUID = "DORBEFEN_ReceiptShortageDetails";

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // StartsWith also accepts UIDs that add a suffix to the details UID.
            if (menuEvent.MenuUID.StartsWith(ReceiptShortageDetailsMenuUID))
            {
                var dataTable = (menuEvent.CurrentForm.Items.Item("dataView").Specific as Grid).DataTable;
                // This depends on the right-click handler having stored the row before the menu
                // click.
                var rowNumber = FormDataHolder.GetResource(formType, rowNumberKey);
                var itemCode = dataTable.GetValue("ItemCode", rowNumber);
                FormDataHolder.SetResource("DORBEFEN_ReceiptShortageDetails", "itemCode", itemCode);
                FormDispatcher.Dispatch("ReceiptShortageDetails").LoadForm();
            }
        }
    }
}
