/*
 * Defines a handler for item events that overrides five "before" callbacks: item pressed, key
 * down, got focus, lost focus and combo select. Each override passes the form id and the event
 * straight to the base class, so every one of these events is handled exactly as
 * ApplicationItemEvent handles it.
 */
extern alias BaseLayer;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.API.DocumentNumbering;
using CylaLia.ProcessForce.Models.DocumentNumbering;
using CylaLia.ProcessForce.DI.Utils.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.ExLine;
using CylaLia.ProcessForce.UI.Events.Custom.PrepareData;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.DocumentNumbering.Utils;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintParams;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is forwarded by ref, so any change the base handler makes to it reaches the
        /// caller.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Combo-select events likewise get only the base handling.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

    }
}
