/*
 * When either of two menu items is clicked, this handler remembers the current form before the
 * menu action runs, then afterwards moves focus to the "insCodTbx" edit text on that remembered
 * form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    using System;
    using System.Windows.Forms;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;


    /// <summary>
    /// Enables this handler under the "DORBEFEN_Inspector" key.
    /// </summary>
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The After handler reads mForm, so it must be set here first for the same
                    // menu click.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception exception)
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
                    // Uses the form saved in OnMenuClickBefore, not the event's current form.
                    FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
