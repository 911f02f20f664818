/*
 * Handles UI events for form type "DORBEFEN_POPIF". A click on "closeBtn" closes the form, and
 * closing resets two static fields on PickOrderPickedItemsForm. On load, a RectangleResizer is
 * built from default dimensions read from the form's XML file, with a fixed fallback. Later
 * after-action resize events use it to resize the "pitRct" item, but the first resize after
 * construction or load is skipped through a shared flag.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    /// <summary>
    /// Events for form type "DORBEFEN_POPIF" reach this handler; HandleEvent applies the same type
    /// check to each event.
    /// </summary>
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler:ApplicationItemEvent
    {
        [extreeme]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only "closeBtn" acts; the form is found by FormUID through the shared
                // application connection and closed.
                if (itemEvent.ItemUID == "closeBtn")
                { CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Close(); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var dataCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resets the form's static state on close, setting PickOrderFormUid to empty and
                // RequiredItemLineNo to zero.
                PickOrderPickedItemsForm.PickOrderFormUid = String.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool isFormResizedForInitialization;
        private Helpers.RectangleResizer rectangleResizer;

        public PickOrderPickedItemsEventHandler()
        {
            // Starting true makes OnFormResizeAfter skip its first call, so Resize is not reached
            // while rectangleResizer is still unset, before OnFormLoadAfter has run.
            isFormResizedForInitialization = true;
        }
        [extreeme]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    var xmlPath = Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml";
                    var xmlFormId = "DORBEFEN_POPIF_";
                    var height = Helpers.RectangleResizer.GetDefaultHeight(xmlPath, xmlFormId);
                    var width = Helpers.RectangleResizer.GetDefaultWidth(xmlPath, xmlFormId);
                    // A zero for either dimension falls back to the fixed pair 275, 740, as does
                    // any exception caught below. For example, height 300 with width 0 still gives
                    // 275 by 740.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new Helpers.RectangleResizer(275, 740);
                    }
                    else
                    {
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(275, 740);
                }
                // Sets the flag again so that the resize event following load does not resize.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes "pitRct" only on after-action events, and only when the flag is not set.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "pitRct");
                }
                // The flag is cleared on every call, before-action ones included, so every later
                // after-action resize is applied.
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [extreeme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Matches the form type named in EnableEvent.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
