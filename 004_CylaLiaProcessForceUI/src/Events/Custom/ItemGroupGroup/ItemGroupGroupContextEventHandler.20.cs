/*
 * Moves keyboard focus to the oprCodBox edit box after menu item 1281 or 1282 is clicked. It uses
 * the same two-step handoff through mForm: the before-click handler captures the form and the
 * after-click handler focuses a field on it. The two handlers must run in that order for each
 * click.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events.EventDTO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.Logger;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles context-menu events only for forms of type DORBEFEN_ItemGrpGrp.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    [ExtremeDebug(Source = "ItemGroupGroupContextMenuEventHandler")]
    [ExtremeWarning]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Only these two menu IDs overwrite mForm, and the after handler checks the
                    // same pair.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // If the before handler never ran for this click, mForm holds whatever form it
                    // was last given.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
