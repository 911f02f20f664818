/*
 * Handles two context menu entries for forms enabled by the attribute. Before the click, it stores
 * the current form in mForm. After the click, it moves focus to the rsnCodTbx edit text on that
 * stored form.
 */
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.Quality;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal class ReasonNcmrContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-click handler uses mForm instead of the event's form, so this
                // assignment must happen first.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
            }
        }
    }
}
