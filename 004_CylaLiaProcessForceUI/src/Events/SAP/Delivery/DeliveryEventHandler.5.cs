/*
 * Lets a separate updater change forms of type "140" after they load. HandleEvent limits the
 * handler to that form type. Any exception from the update is shown on the status bar instead of
 * propagating.
 */
#region

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using PostSharp.Patterns.Diagnostics;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [LogTrace(ReadOnly = false, IsActive = false)]
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler() : base()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The loaded form comes from the event, and the same type string "140" used by
                // EnableEvent and HandleEvent is passed to the updater.
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (System.Exception ex)
            {
                // Only ex.Message goes with the message key, and the exception ends here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This is an exact string comparison, so events from any other form type return false.
            return itemEvent.FormTypeEx == "140";
        }
    }
}
