/*
 * Captures the enabled form when either of the two menu IDs is clicked, then puts the cursor in
 * the "oprCodBox" edit box once the menu action has run. mForm is written in the before-phase and
 * read in the after-phase, so the two handlers must run in that order for each click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tasks;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Utilities;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles context-menu clicks only for the DORBEFEN_ItemGrpGrp form; before and after handlers
    /// share mForm.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Only these two IDs store the form, so for any other menu ID mForm keeps
                    // whatever value it already held.
                    mForm = menuEvent.CurrentForm;

                }
            }
            catch (Exception)
            {

                // Rethrowing with a bare throw keeps the original stack trace for whatever handles
                // the error upstream.
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Focus is set on the form saved before the click, which is why the ID check
                    // must stay identical to the one in the before-phase.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }

            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}
