/*
 * Handles item events for forms of type "DORBEFEN_POPIF": closing on a button click, clearing
 * static state on the form class when the form closes, and resizing the "pitRct" rectangle. On
 * load, a RectangleResizer is built from default dimensions read from the form's XML file, falling
 * back to 275 by 740. A flag set by the constructor and on load makes the next resize event skip
 * resizing; each resize event then clears it.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A click on "closeBtn" looks the form up by its UID in the application's form
                // collection and closes it.
                if (itemEvent.ItemUID == "closeBtn")
                {
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch (Exception)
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
                    var count = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clears the static pick order UID and required line number held on the form class
                // when this form closes.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch (Exception)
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
                    var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");

                    // A zero from either reading counts as no usable default, so both must be
                    // nonzero; for example, height 0 with width 740 still falls back to 275 by
                    // 740.
                    if (defaultHeight != 0 && defaultWidth != 0)
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(275, 740);
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading the XML falls back to the same 275 by 740 size.
                    rectangleResizer = new RectangleResizer(275, 740);
                }

                // The resize event that follows loading is skipped, so the form keeps its layout
                // from the XML.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizing happens only after the action and when the skip flag is off; the flag
                // is cleared below on every call, so at most one event is skipped per set.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "pitRct");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms whose type matches are handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public PickOrderPickedItemsEventHandler()
        {
            // The flag starts set, so the first resize event is skipped even if no load has run.
            isFormResizedForInitialization = true;
        }
    }
}
