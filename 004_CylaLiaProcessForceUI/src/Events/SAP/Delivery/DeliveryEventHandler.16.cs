/*
 * Reacts to events from forms of type "140". After such a form loads, it hands the form to a
 * DeliveryFormUpdater and shows any failure on the status bar instead of passing it on.
 * HandleEvent answers true only for events from that form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    /// <summary>
    /// The attribute and HandleEvent both name form type "140", so changing one without the other
    /// puts them out of step.
    /// </summary>
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                DeliveryFormUpdater deliveryFormUpdater = new DeliveryFormUpdater();
                {
                    // The type string given to the updater is the same one the handler filters on.
                    deliveryFormUpdater.UpdateForm(itemEvent.CurrentForm, "140");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, under this resource key. The exception is
                // swallowed, so a failed update leaves the loaded form as it is.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                {
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // An ordinal, case-sensitive comparison; a null FormTypeEx gives false.
                return itemEvent.FormTypeEx == "140";
            }
            catch
            {
                throw;
            }
        }
    }
}
