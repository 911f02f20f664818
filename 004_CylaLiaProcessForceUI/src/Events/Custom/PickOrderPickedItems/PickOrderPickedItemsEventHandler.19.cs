/*
 * Handles SAPbouiCOM item events for forms of type DORBEFEN_POPIF. A click on closeBtn closes the
 * form, and closing the form clears the static state held on PickOrderPickedItemsForm. Loading the
 * form builds a resizer from the default size stored in the form's XML. Later resize events use
 * that resizer to stretch the pitRct item. A shared flag makes the first resize event after
 * construction or load do nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Status;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so that the first resize event after construction is skipped, just as
            // after a form load.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    // Looks the form up by FormUID and closes it.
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
                    Form parentForm = itemEvent.CurrentForm;
                    int rowCount = parentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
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
                // Resets the static form UID to empty and the required line number to 0 when this
                // form closes.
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
                    // Both sizes come from the same form XML under the working directory. If
                    // either one is 0, or reading it throws, the resizer falls back to a height of
                    // 275 and a width of 740.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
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

                // Marks the resize event that follows loading to be skipped.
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
                // Only after-action events with the flag cleared resize anything, and the flag is
                // cleared on every call. For example, after load the flag is true, so the first
                // resize does nothing and sets it false, and the second resize calls Resize on
                // pitRct.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form frm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(frm, new string[] { "pitRct" });
                }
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
                // Returns true only for form type DORBEFEN_POPIF, the same id named in the
                // EnableEvent attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
