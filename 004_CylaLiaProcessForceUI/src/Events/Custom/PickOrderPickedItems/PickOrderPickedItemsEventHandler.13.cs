/*
 * Handles item events for the picked-items form. Clicking the close button closes the form, and
 * closing it resets the static fields on PickOrderPickedItemsForm. Loading the form builds a
 * rectangle resizer from the default size in the form's XML file, or from fallback constants.
 * Later resize events pass through that resizer. The load step and the constructor both set a flag
 * so that the first resize after them is skipped. That means the resizer must be created on load
 * before any later resize reaches it.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent(UID)]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        private const string UID = "DORBEFEN_POPIF";
        private const string CloseButton = "closeBtn";
        private const string PickedItemsMatrix = "pitMtx";
        private const string ItemCodeColumn = "itmCodCol";
        private const string PickedItemsDatatable = "ppiData";
        private const string RectangleNameThatWillBeResized = "pitRct";
        /// <summary>
        /// Appended to Environment.CurrentDirectory to find the XML file that supplies the default
        /// height and width.
        /// </summary>
        private const string FormFilePath = "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml";
        private const string FormId = "DORBEFEN_POPIF_";
        /// <summary>
        /// Fallback size, used when either dimension read from the XML is zero or the read throws.
        /// </summary>
        private const int DefaultHeight = 275;
        private const int DefaultWidth = 740;

        private Helpers.RectangleResizer rectangleResizer;
        /// <summary>
        /// True after construction and after each load, so the next resize event is ignored rather
        /// than passed to the resizer.
        /// </summary>
        private bool isFormResizedForInitialization;

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == CloseButton)
            {
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == PickedItemsMatrix && itemEvent.ColUID == ItemCodeColumn)
            {

                var rows = itemEvent.CurrentForm.DataSources.DataTables.Item(PickedItemsDatatable).Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the shared static state so it does not carry over to the next use of the
            // form.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + FormFilePath, FormId);
                var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + FormFilePath, FormId);
                // A zero in either dimension discards both. For example, height 0 and width 800
                // give a resizer of 275 by 740.
                if (defaultHeight == 0 || defaultWidth == 0)
                {

                    rectangleResizer = new Helpers.RectangleResizer(DefaultHeight, DefaultWidth);
                }
                else
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(DefaultHeight, DefaultWidth);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after-phase and only when this is not the resize that follows
            // initialization.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { RectangleNameThatWillBeResized });


            }
            // Cleared on every call, so exactly one resize after load or construction is skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Only events from forms of type DORBEFEN_POPIF reach the overrides of this handler.
            return itemEvent.FormTypeEx == UID;
        }

        public PickOrderPickedItemsEventHandler()
        {
            isFormResizedForInitialization = true;
        }

        private const string closeBtn = "closeBtn";
    }
}
