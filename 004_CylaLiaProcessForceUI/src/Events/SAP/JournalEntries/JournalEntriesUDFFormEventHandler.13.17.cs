/*
 * Handles item events for forms whose extended type is "-392", accepting only that form type and
 * letting a caller switch single items of that form on or off.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            #region CODE

            // String.Equals here is ordinal and case-sensitive, so any other form type string
            // makes the handler decline the event.
            bool result = itemEvent.FormTypeEx.Equals("-392");

            #endregion

            return result;
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        /// <summary>
        /// enable/disable UDF form item
        /// </summary>
        /// <param name="itemUID"></param>
        /// <param name="enable"></param>
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // The item is looked up in form by its unique ID; passing false disables it, true
            // re-enables it.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
