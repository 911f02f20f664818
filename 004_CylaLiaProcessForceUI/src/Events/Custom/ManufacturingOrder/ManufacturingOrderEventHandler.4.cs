/*
 * Handles double-clicks on a manufacturing order form: a double-click on the attachments matrix
 * goes to a shared attachments helper, and one on the remarks box opens a details form seeded with
 * the current remarks. Both paths stop the event from bubbling under their own conditions.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Only events from forms of type DORBEFEN_ManufacOrd reach this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Attchmts")
            {
                Helpers.Attachments.AttachmentsMatrixOnDoubleClickBefore(itemEvent.ItemUID, "fpathCol", new List<string> { "pathCol", "fileCol", "dateCol" }, ObjectTypes.ManufacturingOrder, itemEvent, out bool formToOpen, out bool bubbleEvent);
                // Publishes through a static flag whether the helper is opening a file dialog.
                ManufacturingOrderForm.IsFileDialogDisplayed = formToOpen;
                // When the helper reports its out bubbleEvent flag as true, further handling of
                // the double-click is cancelled.
                if (bubbleEvent)
                {
                    SetBubbleEvent(false);
                }
            }
            else if (itemEvent.ItemUID == "remBox")
            {
                string remarks = ((EditText)itemEvent.CurrentForm.Items.Item("remBox").Specific).Value;

                string remarkUID = FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm(null).UniqueID;
                // Context and remarks are attached only when the details form returned a non-empty
                // unique ID.
                if (!string.IsNullOrEmpty(remarkUID))
                {
                    // Keyed by the details form's ID, these resources record which form, item, row
                    // and column opened it.
                    FormDataHolder.SetResource(remarkUID, "parentForm", itemEvent.FormUID);
                    FormDataHolder.SetResource(remarkUID, "itemUID", itemEvent.ItemUID);
                    FormDataHolder.SetResource(remarkUID, "row", itemEvent.Row);
                    FormDataHolder.SetResource(remarkUID, "columnUID", itemEvent.ColUID);
                    ConnectionHolder.Application.Forms.Item(remarkUID).DataSources.UserDataSources.Item("RemUDS").Value = remarks;
                }

                // Double-clicks on the remarks box are always cancelled, even when no details form
                // was loaded.
                SetBubbleEvent(false);
            }
        }
    }
}
