/*
 * Forwards the after-phase item events of a print-parameters form to the shared
 * CustomPluginsManager singleton, passing along the form UID and item event. Matrix load and data
 * source load first ask the manager to register extra handling for that form, then forward the
 * event.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds diagnostic logging around this class's methods.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            CustomPluginsManager.Instance.OnMatrixLinkPressedAfter(FormUID, itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            CustomPluginsManager.Instance.OnMatrixCollapsePressedAfter(FormUID, itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            CustomPluginsManager.Instance.OnValidateAfter(FormUID, itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Matrix events for this form are registered before the load hook is forwarded.
            CustomPluginsManager.Instance.RegisterMatrixEvents(FormUID);
            CustomPluginsManager.Instance.OnMatrixLoadAfter(FormUID, itemEvent);
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // The pause check box registration runs before the data source hook is forwarded.
            CustomPluginsManager.Instance.RegisterPauseCheckBoxForEfficiencyForm(FormUID);
            CustomPluginsManager.Instance.OnDataSourceLoadAfter(FormUID, itemEvent);
        }
    }
}
