/*
 * Stores the current form when menu 1281 or 1282 fires, then after that click moves focus to the
 * form's sampCodTbx edit text. The before-handler must run first, since the after-handler reads
 * the form it saved.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    using CylaLia.Core;
    using CylaLia.Core.Application;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;
    using CylaLia.ProcessForce.Application;
    using PostSharp.Patterns.Diagnostics;

    [LogNLogTrace()]
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal class SamplingTableContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Capturing the form here lets the after-handler act on the same form; other menu
                // IDs leave mForm unchanged.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form stored by the matching before-event.
                FormTools.SetFocusOnEditTextItem(mForm, "sampCodTbx");
            }
        }
    }
}
