/*
 * Moves keyboard focus to the CodBox field when Add or Find record is chosen on the
 * DORBEFEN_DTReasonCodes form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    [ReplaceAspects(typeof(ApplicationContextMenuEvent))]
    internal class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only Add and Find update mForm, so the after-click handler works on the form stored at
        /// this point.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == MenuUID.AddRecord || menuEvent.MenuUID == MenuUID.FindRecord)
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == MenuUID.AddRecord || menuEvent.MenuUID == MenuUID.FindRecord)
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception) { throw; }
        }
    }
}
