  /*
   * Moves focus to the CodBox edit text on DORBEFEN_SCReasonCodes forms around two menu commands.
   * The before-click handler stores the current form in mForm, and the after-click handler focuses
   * CodBox on that stored form.
   */
  using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Handles menu clicks only for forms of type DORBEFEN_SCReasonCodes.
    /// </summary>
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonsContextEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    // The form is captured before the menu action runs so the after-click handler
                    // can use it.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    // Uses the form stored in the matching before-click call, so it depends on
                    // that handler having run first for the same menu ID.
                    API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
