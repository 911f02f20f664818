/*
 * Routes double-clicks on the item details form's attachments matrix to the shared attachments
 * helper, passing along the form's file-dialog flag so the helper can read and update it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{


    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtAttMtx")
            {
                // The flag is copied into a local, passed by ref, then written back at the end so
                // the helper's update reaches the form.
                var isFileDialogDisplayed = ItemDetailsForm.IsFileDialogDisplayed;
                Attachments.AttachmentsMatrixOnDoubleClickAfter("idtAttMtx", "fpathCol", ObjectTypes.pf_ItemDetails, itemEvent,
                    ref isFileDialogDisplayed);
                ItemDetailsForm.IsFileDialogDisplayed = isFileDialogDisplayed;
            }
        }
    }
}
