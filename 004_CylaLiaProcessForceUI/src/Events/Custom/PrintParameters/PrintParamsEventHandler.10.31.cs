/*
 * Routes five "after" item events for print parameters straight to the ApplicationItemEvent base,
 * adding no logic of its own.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using Core.UI.Events;

    /// <summary>
    /// Each override passes its arguments unchanged to the base method.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base makes reaches the caller.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
        /// <summary>
        /// Form-data-add handling is left entirely to the base.
        /// </summary>
        public override void OnFormDataAddAfter( string FormUID, ref PItemEvent itemEvent )
        {
            base.OnFormDataAddAfter( FormUID, ref itemEvent );
        }
    }
}
