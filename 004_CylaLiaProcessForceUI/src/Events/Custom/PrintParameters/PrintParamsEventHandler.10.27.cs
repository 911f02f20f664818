/*
 * Overrides five after-event hooks of ApplicationItemEvent with empty bodies that do not call the
 * base methods, so these events do nothing here beyond the logging applied to the class.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect targets public members, so each public override below is wrapped
    /// with logging even though its body is empty.
    /// </summary>
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
	internal class PrintParamsEventHandler : ApplicationItemEvent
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
