/*
 * Overrides five after-event hooks of ApplicationItemEvent with empty bodies that never call the
 * base method, so these events run no code of their own here.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect is multicast to public instance members, so calls to these empty
    /// handlers are still logged.
    /// </summary>
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public | MulticastAttributes.Instance | MulticastAttributes.InheritedFromInstanceConstructor)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
