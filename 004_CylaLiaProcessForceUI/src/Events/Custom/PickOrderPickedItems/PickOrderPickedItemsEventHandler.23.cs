/*
 * Handles item events for DORBEFEN_POPIF forms: the close button closes the form, and closing
 * clears the shared pick-order fields on PickOrderPickedItemsForm. On load it builds a
 * RectangleResizer from the default size in the form's XML definition. Later resize events pass
 * the current form to that resizer for the pitRct item. The isFormResizedForInitialization flag
 * links load and resize, so the first resize event after load is not passed to the resizer.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starting as true means a resize event that arrives before any load is skipped, since
            // rectangleResizer is only assigned in OnFormLoadAfter.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    // Closing here raises the form-close event, which OnFormCloseBefore handles.
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var rowsCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // These static values hold the link to the pick order while this form is open, so
                // they are reset to empty and 0 whenever it closes.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both sizes are read from the same XML definition under the working
                    // directory, using the DORBEFEN_POPIF_ prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    // A zero in either dimension counts as unreadable, so the fixed 275 by 740
                    // size is used instead; a throw from either read falls back to the same size.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(275, 740);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception ex2)
                {
                    rectangleResizer = new RectangleResizer(275, 740);
                }

                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!itemEvent.BeforeAction)
                {
                    // Runs only when the flag is false, so the first after-action resize following
                    // load is skipped.
                    if (!isFormResizedForInitialization)
                    {
                        SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                        rectangleResizer.Resize(currentForm, "pitRct");
                    }
                }
                // The flag is cleared on every resize event, before-action ones included, so each
                // resize after that goes to the resizer.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_POPIF are handled here.
                return (itemEvent.FormTypeEx == "DORBEFEN_POPIF");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
