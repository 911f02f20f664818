/*
 * Moves focus to the CodBox edit field after either of two menu commands. The before-click handler
 * stores the current form in mForm and the after-click handler reads it back, so the pair relies
 * on the before handler running first for the same command.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Saved here because the after-click handler uses mForm, not its own event's
                    // form.
                    mForm = menuEvent.CurrentForm;                    
                }
            }
            catch (Exception) { throw; }           
        }



        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // mForm holds the form stored at the matching before-click.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");                   
                }
            }
            catch (Exception) { throw; }
        }
                
    }
}
