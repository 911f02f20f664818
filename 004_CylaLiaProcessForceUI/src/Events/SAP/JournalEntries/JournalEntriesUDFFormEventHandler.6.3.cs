/*
 * Attaches to form events for the ID given in the attribute. It overrides the data update,
 * deactivate and key-down handlers with empty bodies, so the only effect of each call is
 * PostSharp's logging of the public method.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using NLog;
    using SAPFormsUID = CylaLia.ProcessForce.Native.SAP.FormsUID;
    using SAPMenuUID = CylaLia.ProcessForce.Native.SAP.MenuUID;
    using PostSharp.Extensibility;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// The ID string picks which form's events reach this handler and is used exactly as written.
    /// </summary>
    [EnableEvent("-392")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
