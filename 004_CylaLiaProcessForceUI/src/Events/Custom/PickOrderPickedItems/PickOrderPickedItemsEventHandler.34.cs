/*
 * Handles item events for DORBEFEN_POPIF forms: closing through the close item, clearing shared
 * static state on close, and resizing the pitRct rectangle. A flag shared by the constructor, load
 * and resize handlers makes the first resize after construction or load skip the resizer, so only
 * later resizes move the rectangle.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent(ProcessForceItems.DORBEFEN_POPIF.Name)]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true because rectangleResizer is only created in OnFormLoadAfter.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID==PickOrderPickedItemsForm.CloseItemUid)
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == PickOrderPickedItemsForm.MatrixItemUid && itemEvent.ColUID == PickOrderPickedItemsForm.ItemCodeColumnUid)
            {
                var count = itemEvent.CurrentForm.DataSources.DataTables.Item(PickOrderPickedItemsForm.DataTableUid).Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the static values so a later opening of this form does not inherit them.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                // A zero from either read, or any exception below, falls back to the fixed 275 by
                // 740 size.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(275, 740);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }
            // Re-armed so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;
        }



        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events past the first one after load reach the resizer.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "pitRct" });
            }
            // Reset on every call, so exactly one resize is skipped per load.
            isFormResizedForInitialization = false;
        }



        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the same name used in the EnableEvent attribute.
            return itemEvent.FormTypeEx == ProcessForceItems.DORBEFEN_POPIF.Name;
        }
    }
}
