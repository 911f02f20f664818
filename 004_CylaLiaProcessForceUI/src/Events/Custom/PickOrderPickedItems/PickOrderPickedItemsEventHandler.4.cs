/*
 * Handles item events for the form of type "DORBEFEN_POPIF": closing it from its close button,
 * clearing shared form values on close, and stretching the pitRct item on resize. On load it
 * builds a rectangle resizer from default dimensions read from the form XML. The
 * isFormResizedForInitialization flag makes the resize event that follows construction or loading
 * skip resizing, and every resize event clears it. HandleEvent limits dispatch to this form type.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Items;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using System;
using CylaLia.Core.UI.Events.EventArgs;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent(formTypeEx)]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        private const string formTypeEx = "DORBEFEN_POPIF";
        private const string closeBtn = "closeBtn";
        private const string matrixItem = "pitMtx";
        private const string itemColumn = "itmCodCol";
        private const string dataSource = "ppiData";
        private const string mtxItemId = "pitRct";

        public PickOrderPickedItemsEventHandler()
        {
            isFormResizedForInitialization = true;
        }

        #region Obsolete

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == closeBtn)
            {
                // The form is looked up by its UID and closed before the click goes further.
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
                return;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == matrixItem && itemEvent.ColUID == itemColumn)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                int rows = form.DataSources.DataTables.Item(dataSource).Rows.Count;
            }
        }
        #endregion

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Resets the static values held on PickOrderPickedItemsForm so they do not outlive
            // this form: the UID becomes empty and the line number 0.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The XML path is built from the process's current directory, so a different
                // working directory changes which file is read.
                int height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                // A zero from either lookup falls back to 275 by 740, the same size used when
                // reading the XML throws.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(275, 740);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(275, 740);
            }
            // Setting the flag makes the next resize event skip Resize.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and the one right after load or construction is
            // skipped; in either case the flag is cleared.
            if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { mtxItemId });
            }
            isFormResizedForInitialization = false;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only for this form type.
            bool BubbleEvent = itemEvent.FormTypeEx == formTypeEx;
            return BubbleEvent;
        }

    }
}
