/*
 * Handles item events for forms whose type is "140". HandleEvent lets only those forms through.
 * After such a form loads, a new DeliveryFormUpdater updates it, and any exception it throws is
 * shown on the status bar so it does not escape the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    [LogAspect(Source = "ProcessForce/Events/SAP/DeliveryEventHandler", AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.SAP.Delivery.*")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }

        /// <summary>
        /// Each load builds a fresh updater, so no updater state carries over between forms. The
        /// user sees only the exception message, under the status-bar error key.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
			try
			{
                var DeliveryFormUpdater = new DeliveryFormUpdater();
                DeliveryFormUpdater.UpdateForm(itemEvent.CurrentForm, "140");
            }
			catch(Exception e)
			{
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", e.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                {
                }
            }
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive, so only the exact text "140" passes.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "140";
        }
    }
}
