/*
 * Handles item events for DORBEFEN_POPIF forms: the close button closes the form, closing clears
 * the static state shared with PickOrderPickedItemsForm, and a rectangle item is kept sized to the
 * form. On load, default dimensions are read from the form's XML definition to build a
 * RectangleResizer that later resize events use. A flag set at construction and on load makes the
 * next resize event skip that resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            #region InitGeometrics

            isFormResizedForInitialization = true;

            #endregion InitGeometrics
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "closeBtn":
                    {
                        // Looks the form up by its UID through the shared application connection
                        // and closes it.
                        CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Close();
                        break;
                    }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                _ = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Resets the static fields shared with PickOrderPickedItemsForm to empty and zero when
            // this form closes.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var height = Helpers.RectangleResizer.GetDefaultHeight($@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                var width = Helpers.RectangleResizer.GetDefaultWidth($@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");

                // A zero in either dimension, like any exception while reading the file, falls
                // back to a height of 275 and a width of 740.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
            }
            catch (System.Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(275, 740);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared whether or not resizing runs, so the first resize after load or
            // construction is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "pitRct" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type matches are handled by this class.
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }
}
