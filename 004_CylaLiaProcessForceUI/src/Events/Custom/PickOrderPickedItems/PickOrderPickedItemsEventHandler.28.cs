/*
 * Handles SAP Business One item events for the picked-items form, and HandleEvent lets through
 * only events whose form type is DORBEFEN_POPIF. Pressing closeBtn closes the form, and closing it
 * clears the static pick order UID and required line number on PickOrderPickedItemsForm. On load a
 * RectangleResizer is built from default dimensions read from the form's XML layout, and later
 * resizes scale the pitRct rectangle through it. The isFormResizedForInitialization flag is shared
 * by load and resize so that the first resize after a load is skipped.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Base;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    partial class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks on the item with UID closeBtn close the form.
                if (itemEvent.ItemUID == "closeBtn")
                {
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch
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
                    var rows = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData") .Rows.Count;
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // These statics are reset before the close so their values are not left behind for
                // a later form.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch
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
                    // Both dimensions are read from the same layout file under the working
                    // directory, using the DORBEFEN_POPIF_ prefix.
                    var defaultHeight = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}{ @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml"}", "DORBEFEN_POPIF_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}{ @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml"}", "DORBEFEN_POPIF_");
                    // A zero in either dimension falls back to 275 by 740, the same pair used when
                    // reading throws, so a resizer exists after every load.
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
                // Setting the flag makes the next resize event count as initialization, so it is
                // skipped.
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizing happens only after the action and only while the flag is clear. For
                // example, after a load the first call skips and clears the flag, and the second
                // call resizes pitRct.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var prForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(prForm, new[] { "pitRct" });
                }
                // The flag is cleared on every call, so at most one resize is skipped per load.
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch
            {
                throw;
            }
        }

        public PickOrderPickedItemsEventHandler()
        {
            // The flag starts true, so a resize that arrives before any load is also skipped once.
            isFormResizedForInitialization = true;
        }
    }
}
