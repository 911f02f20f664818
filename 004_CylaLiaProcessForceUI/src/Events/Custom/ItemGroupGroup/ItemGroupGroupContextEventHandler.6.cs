/*
 * Handles clicks on menu UIDs 1281 and 1282 for the context that EnableEvent registers as
 * DORBEFEN_ItemGrpGrp. Before the click is processed, the current form is saved in mForm. After
 * the click, focus goes to that saved form's oprCodBox edit text item, so the before step has to
 * run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MainMenu;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Localization;
using CylaLia.ProcessForce.UI.MainMenu;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;
using PostSharp.Patterns.Diagnostics.Custom.Backends.DebugOutput;
using PostSharp.Patterns.Diagnostics.Custom.Backends.NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") mForm = menuEvent.CurrentForm;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Uses the form that OnMenuClickBefore stored. If that step did not run for this
                // click, mForm still holds whatever it held before.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
