/*
 * Declares an ApplicationItemEvent subclass, marked with the EnableEvent attribute, whose
 * item-event overrides all have empty bodies, so these notifications cause no action here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("-392")]
    internal class AllFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The pressed-after and pressed-before overrides both return at once and leave the ref
        /// pVal as received.
        /// </summary>
        public override void OnAnyFormItemPressedAfter(string FormUID, ref PItemEvent pVal)
        {
        }

        public override void OnAnyFormItemPressedBefore(string FormUID, ref PItemEvent pVal)
        {
        }

        public override void OnAnyFormItemGotFocusAfter(string FormUID, ref PItemEvent pVal)
        {
        }
    }
}
