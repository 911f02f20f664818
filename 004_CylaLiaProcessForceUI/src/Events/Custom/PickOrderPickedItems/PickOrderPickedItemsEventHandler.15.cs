/*
 * Handles item and form events for forms of type "DORBEFEN_POPIF": the "closeBtn" click closes the
 * form, closing resets two static fields on PickOrderPickedItemsForm, and resizing rescales the
 * "pitRct" item. OnFormLoadAfter builds rectangleResizer from the form's XML default size, and
 * isFormResizedForInitialization makes OnFormResizeAfter skip the resize that follows construction
 * or load. HandleEvent decides by form type whether the handler takes an event.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

using CylaLia.ProcessForce.UI.Events.Helpers;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{

    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starting true makes the first resize event skip Resize, since rectangleResizer is
            // only assigned in OnFormLoadAfter.
            isFormResizedForInitialization = true;
        }
        [LogMethod]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clicks on any other item pass through without action.
                if (itemEvent.ItemUID == "closeBtn")
                {
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();

                }
            }
            catch (Exception e)
            {

                // A bare throw rethrows the original exception with its stack trace, so the caller
                // sees the failure unchanged.
                throw;
            }
        }


        [LogMethod]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var rowCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        [LogMethod]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clears the static PickOrderFormUid to an empty string and RequiredItemLineNo to
                // zero before the form closes.
                CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch (Exception e)
            {

                throw;
            }
        }

        [LogMethod]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form's XML definition for the
                    // "DORBEFEN_POPIF_" prefix; a zero height or width from it is treated as missing
                    // and replaced by 275 by 740.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(275, 740);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    // Any failure while reading the XML falls back to the same 275 by 740 size, so
                    // rectangleResizer is set whenever the load handler returns.
                    rectangleResizer = new RectangleResizer(275, 740);
                }
                // Makes the next after-action resize event skip Resize, as the form is then at its
                // initial size.
                isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [LogMethod]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resize runs only for after-action events while the flag is false. The flag is
                // cleared on every call, including before-action ones. For example, after load the
                // flag is true: a before-action event clears it, so the following after-action
                // event already resizes.
                if (!itemEvent.BeforeAction)
                    if (!isFormResizedForInitialization)
                    {
                        var form = itemEvent.CurrentForm;
                        // Only the "pitRct" item is passed to the resizer.
                        rectangleResizer.Resize(form, new string[] { "pitRct" });
                    }
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {

                throw;
            }
        }


        [LogMethod]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            try
            {
                // Only events from forms of type "DORBEFEN_POPIF" reach this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception e)
            {
                throw;
            }

        }
    }
}
