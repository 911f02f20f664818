/*
 * Handles events for DORBEFEN_POPIF forms. Clicking closeBtn closes the form, and closing clears
 * the static pick-order form UID and required line number. Loading builds a RectangleResizer from
 * default dimensions read from the form's XML definition. It also sets a flag so the resize that
 * follows initialization is skipped. Later resizes fit the pitRct rectangle to the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol" )
            {
                var count = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clearing both static values on close stops the next opening from inheriting the
                // previous pick order or line number.
                UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.PickOrderFormUid = String.Empty;
                UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");

                // A zero in either dimension falls back to height 275 and width 740; for example,
                // height 300 with width 0 still gives 275 by 740.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(275, 740);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch(Exception)
            {
                // Any failure reading the XML, such as a missing file, gives the same 275 by 740
                // fallback.
                rectangleResizer = new RectangleResizer(275, 740);
            }

            // Set after the resizer exists, so the resize that follows load is skipped.
            isFormResizedForInitialization = true;
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] {"pitRct"});
                }
                    
                // Cleared on every call, so only one resize after load or construction is skipped.
                isFormResizedForInitialization = false;

            }
            catch (Exception e)
            {
                
                throw;
            }
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_POPIF reach this handler, matching the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }

        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so a resize arriving before any load event is also skipped.
            isFormResizedForInitialization = true;
        }
    }
}
