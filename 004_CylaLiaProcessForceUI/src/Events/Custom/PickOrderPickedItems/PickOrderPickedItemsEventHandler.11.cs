/*
 * Handles SAP Business One UI events for the DORBEFEN_POPIF form type. A click on closeBtn closes
 * the form, and closing clears the static fields on PickOrderPickedItemsForm. On load, a
 * RectangleResizer is built from the default size in the form's XML file. Later resize events use
 * it to rescale the pitRct item. The isFormResizedForInitialization flag makes the handler skip
 * the first resize after construction or after each load.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using NLog;
using PostSharp.Patterns.Diagnostics;
using CoreConnectionHolder = CylaLia.Core.Connection.ConnectionHolder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                // The form is looked up by its UID through the shared application connection.
                CoreConnectionHolder.Application.Forms.Item(FormUID).Close();
                return;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                int allCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Resets the static fields shared with the form class to their empty values.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                // A zero from either read, or an exception from reading the file, falls back to a
                // height of 275 and a width of 740.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(275, 740);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }


            // Marks the next resize as caused by the load, so it is not rescaled.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events rescale, and only when the flag is clear.
            if (!itemEvent.BeforeAction && isFormResizedForInitialization == false)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "pitRct" });
            }

            // The flag is cleared on every call, so exactly one resize is skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are routed here only when their form type matches this string.
            return (itemEvent.FormTypeEx == "DORBEFEN_POPIF");
        }

        public PickOrderPickedItemsEventHandler()
        {
            isFormResizedForInitialization = true;
        }
    }
}
