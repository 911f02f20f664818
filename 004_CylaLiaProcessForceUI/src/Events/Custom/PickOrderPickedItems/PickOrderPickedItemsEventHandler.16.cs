/*
 * Handles SAP Business One UI item events for the pick order picked items form. It closes the form
 * from its close button and clears the static pick order link when the form closes. It also keeps
 * the rectangle "pitRct" fitted to the form's size. On load it reads the form's default height and
 * width from its XML definition, falling back to 275 by 740. A flag shared by the load and resize
 * handlers skips one resize event after construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so the first resize event this handler sees is skipped rather than
            // passed to the resizer.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                // The form is closed directly during the before-click of "closeBtn".
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" &&
                itemEvent.ColUID == "itmCodCol")
            {
                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData");
                var count = dataTable.Rows.Count;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Resetting the static link means the next opening of the form starts with an empty
            // form UID and line number zero.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var originalHeight =
                    CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\" +
                        @"DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                var originalWidth =
                    CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\" +
                        @"DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                // A zero in either dimension means no usable default, so the fixed limits of 275
                // high by 740 wide are used.
                if (originalHeight == 0 || originalWidth == 0)
                {
                    rectangleResizer =
                        new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(max_height:
                            275,
                            max_width:
                            740);
                }
                else
                {
                    rectangleResizer =
                        new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(max_height: originalHeight,
                            max_width:
                            originalWidth);
                }
            }
            catch (Exception)
            {
                // Any failure to read the defaults, such as a missing XML file, falls back to the
                // same fixed limits, so rectangleResizer is always set once load finishes.
                rectangleResizer =
                    new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(max_height: 275, max_width:
                        740);
            }

            // Re-arms the skip so the resize event that follows loading does not reshape the
            // rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events reach the resizer, and only when the skip flag is not
            // armed.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "pitRct");
            }

            // Cleared on every call, so each arming skips exactly one resize event.
            isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_POPIF reach the overrides above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_POPIF";
    }
}
