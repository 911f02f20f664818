/*
 * Before an Add or Find menu click the current form is kept, and after the click focus moves to
 * its CodeEdt edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == MenuID.Add | menuEvent.MenuUID == MenuID.Find)
                {
                    // The after-click handler reads this stored form, so it depends on this step
                    // running first for the same click.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception Exc)
            {
                
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == MenuID.Add | menuEvent.MenuUID == MenuID.Find)
                {
                    // Done after the menu action, once the form has entered Add or Find mode.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (Exception Exc)
            {
                
                throw;
            }
        }
    }
}
