/*
 * Overrides five "Before" item-event hooks of ApplicationItemEvent with empty bodies, each marked
 * with the same attribute; since none calls base, their base implementations do not run through
 * these overrides.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only chains to the base constructor and sets no state.
        /// </summary>
        public PrintParamsEventHandler()
            : base()
        {
        }

        /// <summary>
        /// FormUID and the ref itemEvent stay unread and unchanged.
        /// </summary>
        [extreeme()]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme()]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme()]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme()]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreeme()]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
