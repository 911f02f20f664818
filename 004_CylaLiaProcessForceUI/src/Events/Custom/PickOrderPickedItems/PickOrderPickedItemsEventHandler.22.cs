/*
 * Handles item events for forms of type DORBEFEN_POPIF: a close button, resetting static form
 * state on close, and resizing the "pitRct" rectangle when the form resizes. On load it builds a
 * RectangleResizer from default height and width read from the form's XML definition. It falls
 * back to 275 by 740 when reading fails or returns zero. A flag set at construction and at load
 * skips the first resize event that follows.
 */
using System.IO;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the "closeBtn" item closes the form; clicks on other items pass through
            // untouched.
            if (itemEvent.ItemUID == "closeBtn")
            {
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                int count = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Static fields shared with the form are reset so a later opening starts from empty
            // values.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so a resize event arriving before any load does not call Resize on a
            // rectangleResizer that has not been created yet.
            isFormResizedForInitialization = true;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = RectangleResizer.GetDefaultHeight(Directory.GetCurrentDirectory() + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml",
                    "DORBEFEN_POPIF_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Directory.GetCurrentDirectory() + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml",
                    "DORBEFEN_POPIF_");
                // A zero for either dimension counts as unreadable, and both default values are
                // then replaced together.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (System.Exception)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var currentForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(currentForm, "pitRct");
            }

            // Cleared on every resize event, before or after, so only the first resize after load
            // is skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the one form type.
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }
}
