/*
 * Puts the cursor in the code field when add or find mode is chosen on the scrap reason codes
 * form. Before the menu runs, the handler saves the current form in mForm, and the after-click
 * handler reads it from there.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.General;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    [EnableEvent(UIConstants.FormTypeID.ScrapReasonCodes)]
    class ScrapReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
              try
              {
                  if (menuEvent.MenuUID == UIConstants.MenuUIDs.ADD_MODE_MENU_ADD || 
                      menuEvent.MenuUID == UIConstants.MenuUIDs.ADD_MODE_MENU_FIND)
                  {
                      // The after-click handler reads this saved form, so it depends on this step
                      // having run for the same click.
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
                if (menuEvent.MenuUID == UIConstants.MenuUIDs.ADD_MODE_MENU_ADD ||
                    menuEvent.MenuUID == UIConstants.MenuUIDs.ADD_MODE_MENU_FIND)
                {
                    // Uses the form saved before the click, not the form from the after-click
                    // event.
                    FormTools.SetFocusOnEditTextItem(mForm, UIConstants.ItemUIDs.ScrapReason.CodeItem);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
