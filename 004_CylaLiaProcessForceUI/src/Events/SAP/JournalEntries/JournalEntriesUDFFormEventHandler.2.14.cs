using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Specific event for Journal entries form, due to the fact that we do not have subscribers for these forms.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Left empty on purpose: overriding with no body means the base ApplicationItemEvent
        /// handling for drag, combo selection and data-source load does not run on the form enabled
        /// by EnableEvent("-392").
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Empty override here too; there is no Before counterpart for data-source load in this
        /// class.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
