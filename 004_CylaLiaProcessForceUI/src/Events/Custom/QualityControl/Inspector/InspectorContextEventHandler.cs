/*
 * Keeps the cursor on the inspector code field after two menu commands on the inspector form. The
 * Before handler saves the current form in mForm, and the After handler later reads that field to
 * set focus. The two handlers therefore share state and must run in that order for each click.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using EnableEventAttribute = CylaLia.Core.UI.Attributes.EnableEventAttribute;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Handles menu events only for the DORBEFEN_Inspector form, so find and add on other forms never
    /// move the cursor here.
    /// </summary>
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The form is saved only for these two menu IDs. Any other menu leaves mForm
                // unchanged.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception and keeps its original stack trace.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form saved in OnMenuClickBefore, not menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }
    }
}
