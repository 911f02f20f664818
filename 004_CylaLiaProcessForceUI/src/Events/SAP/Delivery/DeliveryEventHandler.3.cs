/*
 * Handles item events for forms of type "140". After such a form loads, a new DeliveryFormUpdater
 * rewrites it, and any exception is shown on the status bar instead of propagating out of the
 * event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")] // Enable it only for Designated form
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public DeliveryEventHandler() { }

        #endregion Constructors

        #region EventHandlers

        /// <summary>
        /// A fresh updater is built on every load, so nothing carries over between forms; the form
        /// type is passed along with the form itself.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (System.Exception e)
            {
                // Shows a fixed message identifier together with the exception's own text, so a
                // failed update does not break the load event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", e.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                { }
        }

        /// <summary>
        /// Filters by form type so the handlers above run only for type "140".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "140");
        }

        #endregion EventHandlers
    }
}
