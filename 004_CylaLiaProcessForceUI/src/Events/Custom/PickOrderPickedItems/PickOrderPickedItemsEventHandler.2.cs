/*
 * Handles SAP Business One UI item events for the "DORBEFEN_POPIF" form type: the close button
 * closes the form, closing clears two static fields on PickOrderPickedItemsForm, and loading
 * builds a RectangleResizer from default sizes read from the form's XML file. The
 * isFormResizedForInitialization flag is set in the constructor and after load, so the next
 * resize-after event is skipped and clears it. Only later resizes rescale the "pitRct" item.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using System;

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
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch (Exception ex)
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
                    var rowsCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clears the static form link and line number when the form closes, so the next
                // opening does not reuse them.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both defaults are read from the same XML path with the same prefix.
                int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                // A zero height or width is treated as missing, and the fixed 275 by 740 size is
                // used instead.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the defaults also falls back to 275 by 740, so
                // rectangleResizer is set whenever load completes.
                rectangleResizer = new RectangleResizer(275, 740);
            }

            // Marks the first resize after loading as part of initialization, so it does not
            // rescale the freshly loaded form.
            isFormResizedForInitialization = true;
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events outside initialization.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;

                    rectangleResizer.Resize(oForm, new string[] { "pitRct" });
                }
                // The flag is cleared every time. After load, the first resize is skipped and the
                // second one rescales "pitRct".
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for events whose FormTypeEx matches this form type.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
