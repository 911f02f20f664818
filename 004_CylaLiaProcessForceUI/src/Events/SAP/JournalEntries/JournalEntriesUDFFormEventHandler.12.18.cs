/*
 * Handles item events for forms of type "-392", accepting an event only when its form type
 * matches, and can enable or disable a form item.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;



    /// <summary>
    /// Keep this form type identical to the string checked in HandleEvent, or registered events are
    /// never accepted.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match; any other form type returns false.
            return (itemEvent.FormTypeEx.Equals("-392"));
        }

        private void SetMatrixData(System.Collections.Generic.List<CylaLia.Core.UI.Tools.ChooseFromListValue> cflValues,
                                   string formUID)
        {

        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // form must already hold the open form; the item is found by its UID.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
