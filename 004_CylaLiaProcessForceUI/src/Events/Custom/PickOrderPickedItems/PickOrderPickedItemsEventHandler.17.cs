/*
 * Handles item events for forms of type "DORBEFEN_POPIF": the close button closes the form,
 * closing clears static form state, and resizes rescale the "pitRct" rectangle. On load, default
 * height and width are read from the form's XML definition under the working directory. If either
 * is zero or reading throws, they fall back to 275 by 740. A flag set by the constructor and on
 * load makes the next resize skip rescaling, and every resize clears it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal partial class PickOrderPickedItemsEventHandler: ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Armed so that the first resize event after construction is skipped in
            // OnFormResizeAfter.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the item "closeBtn" reacts; clicks on any other item pass through
                // unchanged.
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
        public  override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
                {
                    if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                    {
                        var rowCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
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
                // Clears the static pick order form UID and required line number on close, so
                // these values are not left set after the form is gone.
                PickOrderPickedItemsForm.PickOrderFormUid = String.Empty;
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
                    var height = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    var width = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    // A zero in either dimension discards both read values. For example, height
                    // 300 and width 0 gives RectangleResizer(275, 740).
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(275, 740);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    // A failure while reading the XML, such as a missing file, also falls back to
                    // 275 by 740 instead of failing the load.
                    rectangleResizer = new RectangleResizer(275, 740);
                }

                // Re-arms the skip so the next resize event after loading is not applied.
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
                // Rescales only in the after-action phase and only when the skip flag is clear.
                // The flag is cleared on every resize, so one arming skips exactly one event: the
                // first resize after load is skipped, and the second rescales "pitRct".
                if (itemEvent.BeforeAction != true && !isFormResizedForInitialization)
                {
                    var Form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(Form, new[] { "pitRct" });
                }

                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {

                throw;
            }
        }
        public override  bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose extended type matches the EnableEvent identifier.
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";

        }

        
    }
}
