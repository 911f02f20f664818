/*
 * Defines a handler, derived from ApplicationItemEvent, whose five before-event overrides for
 * print, print data, edit report, choose-from-list and right-click all have empty bodies.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    using PostSharp.Patterns.Diagnostics;


    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.SpecificArguments;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override here does nothing and does not call base, so any base-class behaviour for
        /// these events is not run.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }

}
