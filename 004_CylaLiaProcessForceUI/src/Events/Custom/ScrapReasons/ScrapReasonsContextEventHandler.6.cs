/*
 * Handles context-menu clicks on the same form type. For either of two menu IDs, the before-click
 * stores the current form in mForm, and the after-click puts focus on that form's "CodBox" edit
 * text. The after-click therefore depends on the before-click having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using PSource = PostSharp.Patterns.Diagnostics.LogSourceAttribute;
using PMethod = PostSharp.Patterns.Diagnostics.LogAttribute;
using PTag = PostSharp.Patterns.Diagnostics.LogTagAttribute;
using PostSharp.Patterns.Diagnostics;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {

                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Other menu IDs leave mForm as it was.
                    mForm = menuEvent.CurrentForm;

                }
            }
            catch (Exception)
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
                    // Uses the form stored in mForm by OnMenuClickBefore, not the form in
                    // menuEvent.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
