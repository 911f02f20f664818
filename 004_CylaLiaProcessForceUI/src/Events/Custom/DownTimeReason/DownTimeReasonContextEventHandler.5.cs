/*
 * Moves focus to the "CodBox" edit text after menu "1281" or "1282" on forms bound to
 * "DORBEFEN_DTReasonCodes". The before handler stores the current form in mForm and the after
 * handler reuses it, so they must run in that order.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    mForm = menuEvent.CurrentForm;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// If the before handler did not run for this click, focus goes to whatever form mForm held
        /// earlier.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
