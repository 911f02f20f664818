/*
 * Handles item and form events for forms whose type is "DORBEFEN_POPIF", which HandleEvent
 * selects. A click on closeBtn closes the form, and closing it clears the static pick-order form
 * UID and required line number held on PickOrderPickedItemsForm. Loading the form builds a
 * rectangle resizer from the default size read from the form's XML layout, with fixed fallback
 * dimensions. The isFormResizedForInitialization flag is set at construction and on load, so the
 * resize handler skips the first resize after either one and resizes "pitRct" on later ones.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so that the first resize event reaching this handler counts as
            // initialization and does not call the resizer.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            
                if (itemEvent.ItemUID == "closeBtn")
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
                
            
        }
        

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var rowsCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                }
            
            
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            
                // Reset on every close so that this static state does not carry over to the next
                // time the form opens.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            
            
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
                try
                {
                    int height, width;
                    height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory +
                                                   "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory +
                                                                     "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    // A zero from either lookup means there is no usable default size, so the
                    // fixed 275 by 740 fallback is used instead.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new Helpers.RectangleResizer(defaultWidth: 275, defaultHeight: 740);
                    }
                    else
                    {
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Any failure while reading the layout also falls back to the fixed size, so
                    // rectangleResizer is set after every load.
                    rectangleResizer = new Helpers.RectangleResizer(defaultWidth: 275, defaultHeight: 740);
                }
                isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
                // Only after-action events are handled, and a true flag marks this resize as part
                // of initialization, so it is skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "pitRct");
                    
                }
                // Cleared whether or not a resize ran, so every later resize event resizes pitRct
                // until the next load.
                isFormResizedForInitialization = false;
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            
            // True only for this exact form type.
            var result = itemEvent.FormTypeEx == "DORBEFEN_POPIF";


            return result;
        }
    }
}
