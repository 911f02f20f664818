/*
 * Tracks two menu commands on the form: before either runs, the current form is saved in mForm,
 * and after it runs, focus moves to the oprCodBox edit text on that saved form. The after handler
 * relies on the before handler having set mForm.
 */
using CylaLia.ProcessForce.UI.Bases;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Modal;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// Handlers here run only for the DORBEFEN_ItemTxtGrp form.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    [Log()]
    class ItemTextGroupContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {             
                // Other menu IDs leave mForm unchanged.
                if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }

            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form captured before the click, not one read from this event.
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
