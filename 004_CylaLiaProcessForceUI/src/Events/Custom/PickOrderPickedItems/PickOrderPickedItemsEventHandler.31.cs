/*
 * Handles item events for one form type: the close button closes the form, closing clears the
 * static values held on PickOrderPickedItemsForm, and loading sets up a RectangleResizer sized
 * from the form's XML definition or from a fixed 275 by 740 fallback. Later resize events use that
 * resizer to fit the "pitRct" rectangle. The isFormResizedForInitialization flag, set in the
 * constructor and at load, makes the first resize after either one skip resizing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starting as true means a resize event that arrives before any load is skipped, so
            // Resize is not reached while rectangleResizer has not been assigned.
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
			if(itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
			{
				var rowsCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
			}
		}
		
		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // These static values are shared through the form class; clearing them here leaves no
            // form UID or line number behind for the next opening.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = RectangleResizer.GetDefaultHeight(
                    System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml",
                    "DORBEFEN_POPIF_");
                var defaultWidth =
                    RectangleResizer.GetDefaultWidth(
                        System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml",
                        "DORBEFEN_POPIF_");

                // A zero from either lookup counts as no usable size, so both dimensions fall back
                // together.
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
                // Any exception from either lookup gives the same 275 by 740 fallback.
                rectangleResizer = new RectangleResizer(275, 740);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "pitRct" });
            }

            // Cleared after every resize event, so only the first resize following load or
            // construction is skipped.
            isFormResizedForInitialization = false;
        }


        /// <summary>
        /// Only events from forms of type DORBEFEN_POPIF are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }
}
