/*
 * Moves focus to the inspector code field after menu commands 1281 or 1282. The before-click
 * handler stores the current form and the after-click handler reuses it, so both must run in that
 * order for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Localization;
using static CylaLia.ProcessForce.API.UI.Tools.FormTools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Shared by both handlers and set only by the before handler, so it stays null until such
        /// a click is seen.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception ex)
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
                    // Uses the form captured before the click rather than reading it from this
                    // event.
                    SetFocusOnEditTextItem(mForm, "insCodTbx");
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
