/*
 * Handles item events for the pick order picked-items form, whose form type is matched by
 * HandleEvent. Loading the form reads its default height and width from the form XML to build a
 * resizer, and later resizes stretch the "pitRct" item. A flag shared between the load and resize
 * handlers skips the resize event that follows initialization. Closing the form clears the static
 * pick order UID and line number held on PickOrderPickedItemsForm.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.ChooseFromLists;
using CylaLia.ProcessForce.UI.Menus;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Models;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events.ChooseFromList;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The custom close button closes the form by its UID through the application's form
            // collection.
            if (itemEvent.ItemUID == "closeBtn")
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx"
                && itemEvent.ColUID == "itmCodCol")
            {
                var rowCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Empty string and zero put the shared static fields back to their unset state.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes come from the same form XML under the working directory, looked up by
                // the "DORBEFEN_POPIF_" prefix.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");

                // A zero from either lookup, or any exception, falls back to a fixed 275 by 740
                // size.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(275, 740);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }

            // Set so that the next resize event, raised by the load, is not applied.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "pitRct" });
            }
            // The flag is cleared after every resize event, so only one event is skipped after
            // each set.
            isFormResizedForInitialization = false;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }

        public PickOrderPickedItemsEventHandler()
        {
            // Starts true, so a resize before the first load is skipped as well.
            isFormResizedForInitialization = true;
        }
    }
}
