/*
 * Handles item events for the print parameters form by overriding five after-event callbacks of
 * ApplicationItemEvent: focus gained, focus lost, combo selection, click and double-click. Every
 * override has an empty body and makes no base call, so these events pass through without effect.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Any logic for these events goes inside the matching override.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region OnGotFocusAfter

        [Extreeme]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnGotFocusAfter

        #region OnLostFocusAfter

        [Extreeme]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnLostFocusAfter

        #region OnComboSelectAfter

        [Extreeme]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnComboSelectAfter

        #region OnClickAfter

        [Extreeme]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnClickAfter

        #region OnDoubleClickAfter

        [Extreeme]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion OnDoubleClickAfter
    }
}
