/*
 * Handles SAPbouiCOM events for the pick order picked items form type. The close button closes the
 * form, and closing it clears static pick order state on the form class. On load, a
 * RectangleResizer is built from default sizes read from the form's XML. The
 * isFormResizedForInitialization flag then makes the first resize event after construction or load
 * skip rescaling "pitRct". HandleEvent limits dispatch to this form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Services;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so the first resize event, fired while the form is first shown, is
            // skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                int rowsAmount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This pick order state is static on the form class, so it is reset here rather than
            // on the handler instance.
            Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int defaultHeight, defaultWidth;
            try
            {
                // Both sizes come from the same XML with the same prefix. A zero from either one,
                // or any exception, falls back to height 275 and width 740.
                defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(275, 740);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }

            // Set again so the resize caused by loading is skipped too.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so only one event is skipped. Example: load sets
            // it true, the next resize skips and clears it, and a later resize rescales.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                string[] itemsToResize = new string[] {
                    "pitRct"
                };

                rectangleResizer.Resize(form, itemsToResize);
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }

    }
}
