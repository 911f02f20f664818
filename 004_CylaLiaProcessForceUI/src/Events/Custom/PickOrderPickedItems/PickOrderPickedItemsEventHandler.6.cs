/*
 * Handles UI events for forms of type DORBEFEN_POPIF, which is the check HandleEvent makes. A
 * close button closes the form, and closing clears the pick order UID and required line number
 * held statically on PickOrderPickedItemsForm. Loading builds a RectangleResizer from the default
 * size in the form's XML file. The isFormResizedForInitialization flag, set in the constructor and
 * after load, makes the next resize skip the adjustment of "pitRct".
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
 
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The click is handled before the application acts on it, and the form is found by its
            // UID through the shared connection.
            if (itemEvent.ItemUID == "closeBtn")
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol") //link pressed
            {
                var count = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the static state so a later opening of the form starts without a stale pick
            // order or line number.
            Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var height =
                    RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory +
                        "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml",
                        "DORBEFEN_POPIF_");
                var width =
                    RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory +
                        "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml",
                        "DORBEFEN_POPIF_");
                // A zero from either lookup counts as missing and the fixed 275 by 740 size is
                // used; the catch uses the same size if reading the XML throws.
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(275, 740);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception ex)
            {
                rectangleResizer = new RectangleResizer(275, 740);
            }

                        isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "pitRct");
            }

            // Cleared on every call, so only the first resize after construction or load is
            // skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }
}
