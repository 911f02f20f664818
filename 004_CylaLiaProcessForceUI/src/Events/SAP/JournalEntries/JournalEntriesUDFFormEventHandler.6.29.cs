/*
 * Declares a form event handler whose key-down, load and menu-highlight callbacks, before and
 * after, are all overridden with empty bodies, so the base class's versions of these five
 * callbacks are never invoked for this handler.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute receives the identifier "-392" as a string.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        #region Form Events

        /// <summary>
        /// Because itemEvent is passed by ref, any assignment added in these bodies would be
        /// visible to the caller.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
