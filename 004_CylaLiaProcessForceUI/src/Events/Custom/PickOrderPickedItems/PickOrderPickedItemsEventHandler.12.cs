/*
 * Handles SAP Business One item events for forms of type DORBEFEN_POPIF, which HandleEvent filters
 * on. The close button closes the form, and closing clears the static values held on
 * PickOrderPickedItemsForm. Form load builds a RectangleResizer from default dimensions read from
 * the form's XML definition, and falls back to 275 by 740. A shared flag makes the resize handler
 * skip the resize that follows initialization and resize the pitRct rectangle on later resize
 * events.
 */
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
            // Starts true, so the first resize event handled after construction is skipped.
            this.isFormResizedForInitialization = true;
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
                var itemRowCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Resets the shared static state so it no longer refers to the form being closed.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                // A zero from either lookup counts as having no default. For example, height 0 and
                // width 600 still give a 275 by 740 resizer.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                // Any exception while reading the XML definition also falls back to 275 by 740.
                rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(275, 740);
            }
            // Set after the resizer is built, so the resize event that follows load is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on after-action events, and only when the skip flag is clear.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "pitRct" });
            }
            // Cleared on every call, so exactly one resize event is skipped each time the flag is
            // set.
            isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Only forms of type DORBEFEN_POPIF are dispatched to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        }
    }
}
