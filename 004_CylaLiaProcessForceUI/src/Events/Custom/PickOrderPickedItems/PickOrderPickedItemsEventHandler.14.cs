/*
 * Handles item events for forms of type DORBEFEN_POPIF. It closes the form when "closeBtn" is
 * clicked and clears static values on PickOrderPickedItemsForm before the form closes. On load it
 * builds a RectangleResizer from default dimensions read from an XML form definition, falling back
 * to 275 by 740. On later resizes it resizes the "pitRct" item, except for the first resize after
 * construction or load, which the isFormResizedForInitialization flag skips.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF"), Log]
    class PickOrderPickedItemsEventHandler : ApplicationItemEvent

    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                ConnectionHolder.Application.Forms.Item(FormUID).Close();
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
            {
                var s = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
            }
        }
        public PickOrderPickedItemsEventHandler()
        {
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the static form UID and line number shared through PickOrderPickedItemsForm
            // before the form goes away.
            PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
            PickOrderPickedItemsForm.RequiredItemLineNo = 0;
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The path is built from the process's current directory, so the XML is only found
                // if that directory holds the UI folder.
                var resizerDefinitionPath = Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml";
                var defaultSheight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(resizerDefinitionPath, "DORBEFEN_POPIF_");
                var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(resizerDefinitionPath, "DORBEFEN_POPIF_");
                // Either dimension being zero rejects both, e.g. height 0 with width 500 still
                // gives 275 by 740.
                if (defaultSheight == 0 || defaultWidth == 0)
                {
                    this.rectangleResizer = new RectangleResizer(275, 740);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(defaultSheight, defaultWidth);
                }
            }
            catch (Exception)
            {
                // Any failure reading the definition falls back to the same fixed size.
                this.rectangleResizer = new RectangleResizer(275, 740);
            }
            this.isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only in the after-phase and not for the resize that follows initialization.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "pitRct");
            }
            // Cleared on every call, so exactly one resize after load is skipped.
            this.isFormResizedForInitialization = false;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_POPIF reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_POPIF";

        }
    }




}
