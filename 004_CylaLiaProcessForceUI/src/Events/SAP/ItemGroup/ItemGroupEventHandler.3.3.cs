/*
 * Overrides five before-stage form and data-load handlers of the application item-event base class
 * with empty bodies, so none of them act on the event here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    /// <summary>
    /// Marks the class with the EnableEvent attribute and the code "63".
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("63")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, but none of these bodies read or change it.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
