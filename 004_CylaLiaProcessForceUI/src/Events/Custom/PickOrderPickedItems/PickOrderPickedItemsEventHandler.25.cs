/*
 * Handles UI events for the form type "DORBEFEN_POPIF". At load it builds a resizer from default
 * dimensions read from the form's XML definition, and on later resize events it refits the
 * "pitRct" item. The isFormResizedForInitialization flag makes the first resize after construction
 * or load do nothing but clear itself. On close it resets static state shared with
 * PickOrderPickedItemsForm.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Skips the first resize event, which precedes any load.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                var pppiCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the shared static state so that a later opening does not reuse the previous
            // pick order form or required line number.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // The path is built from the process's current working directory.
                string path = Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml";
                int height = RectangleResizer.GetDefaultHeight(path, "DORBEFEN_POPIF_");
                int width = RectangleResizer.GetDefaultWidth(path, "DORBEFEN_POPIF_");
                // A zero for either dimension counts as missing, so both fall back to height 275
                // and width 740.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }

            }
            catch (Exception)
            {
                // A failed read of the XML uses the same default size.
                rectangleResizer = new RectangleResizer(275, 740);
            }
            // The resize that follows load is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "pitRct" });
            }
            // The flag is cleared every time, so only one resize is ever skipped.
            isFormResizedForInitialization = false;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }
}
