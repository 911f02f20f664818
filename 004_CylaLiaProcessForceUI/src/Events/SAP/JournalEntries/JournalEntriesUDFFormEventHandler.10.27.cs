/*
 * Hooks key-down, lost-focus and matrix-collapse item events for the target named in the
 * EnableEvent attribute, and each override hands the form ID and event straight to the
 * ApplicationItemEvent base. The event is passed by ref, so any change the base makes to it
 * reaches the caller.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Events.SAP.Enums;
using CylaLia.Core.UI.Events.SAP.Method;
using CylaLia.Core.UI.Menus.Args;
using CylaLia.ProcessForce.UDF;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// With no access modifier given, the class is internal.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each override only calls base, so deleting it would leave event handling unchanged.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnLostFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnLostFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Matrix-collapse is the one event here with only its After variant overridden.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }

    }
}
