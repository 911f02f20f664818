/*
 * Passes after-action item events for the handler registered with EnableEvent("63") to a new
 * ItemGroupDataEvents bound to the form UID. Each override opens a logging context keyed "Event"
 * with the form UID, writes a debug line naming the event, and forwards the event by reference.
 * The class keeps no state between calls.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Components.SAP.ItemGroups;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Log entries written inside this block carry the form UID under "Event", and that
            // context is closed when the block ends.
            using (LogManager.Default.OpenMappedContext("Event", FormUID))
            {
                LogManager.Default.Debug($"OnClickAfter");
                // A new instance per event means nothing stored on it carries over to the next
                // event. Passing itemEvent by ref lets the handler change the event the caller
                // sees.
                ItemGroupDataEvents itemGroupDataEvents = new ItemGroupDataEvents(FormUID);
                itemGroupDataEvents.OnItemClick(ref itemEvent);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (LogManager.Default.OpenMappedContext("Event", FormUID))
            {
                LogManager.Default.Debug($"OnDoubleClickAfter");
                ItemGroupDataEvents itemGroupDataEvents = new ItemGroupDataEvents(FormUID);
                itemGroupDataEvents.OnDoubleClick(ref itemEvent);
            }
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (LogManager.Default.OpenMappedContext("Event", FormUID))
            {
                LogManager.Default.Debug($"OnMatrixLinkPressedAfter");
                ItemGroupDataEvents itemGroupDataEvents = new ItemGroupDataEvents(FormUID);
                itemGroupDataEvents.OnMatrixLinkPressed(ref itemEvent);
            }
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (LogManager.Default.OpenMappedContext("Event", FormUID))
            {
                LogManager.Default.Debug($"OnMatrixCollapsePressedAfter");
                ItemGroupDataEvents itemGroupDataEvents = new ItemGroupDataEvents(FormUID);
                itemGroupDataEvents.OnMatrixCollapsePressed(ref itemEvent);
            }
        }

        /// <summary>
        /// Validation uses the same log, create and forward sequence as the click and matrix
        /// overrides above.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (LogManager.Default.OpenMappedContext("Event", FormUID))
            {
                LogManager.Default.Debug($"OnValidateAfter");
                ItemGroupDataEvents itemGroupDataEvents = new ItemGroupDataEvents(FormUID);
                itemGroupDataEvents.OnValidate(ref itemEvent);
            }
        }
    }
}
