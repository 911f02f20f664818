/*
 * Handles item and form events for the DORBEFEN_POPIF form type: the close button shuts the form,
 * and closing it clears the pick-order form UID and required line number held statically on
 * PickOrderPickedItemsForm. On load, a rectangle resizer is built from default dimensions read
 * from the form's XML definition. Later resize events stretch the "pitRct" rectangle, skipping one
 * resize right after start-up or load.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so the first resize event is skipped instead of resizing with no resizer
            // built yet.
            this.isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                // Closing in the before-click phase means the form is gone before any after-click
                // handling could run.
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                _ = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Resets the static link to the calling pick order, so the next opening does not reuse
            // stale values.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");

                // A zero in either dimension counts as no usable default, so the fixed 275 by 740
                // size is used, as when reading the XML throws.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }
            // Re-armed so the resize event that follows loading is skipped.
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events with the flag clear resize "pitRct"; the flag is cleared on
            // every call, so exactly one resize event is skipped.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, new[]
                {
                    "pitRct"
                });
            }
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to events from forms whose FormTypeEx is DORBEFEN_POPIF.
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }

}
