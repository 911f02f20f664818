/*
 * Sets focus on the insCodTbx edit field of an inspector form after menu items 1281 or 1282 are
 * clicked. The before-click handler stores the current form in mForm and the after-click handler
 * uses it, so each click needs its before step to run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.DataSources;
using CylaLia.ProcessForce.Models.QualityControl.Inspect;
using CylaLia.ProcessForce.UI.Windows.QualityControl.Inspections;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Handles context menu events for forms of type "DORBEFEN_Inspector" only.
    /// </summary>
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Stores the form only for the two menu IDs handled after the click, and other menu clicks
        /// leave mForm unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }

            }
            catch (Exception ex)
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
                    // Uses the form saved before the click, not the form from this event.
                    FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                }

            }
            catch (Exception ex)
            {
                throw;
            }

        }

    }
}
