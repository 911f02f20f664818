/*
 * Moves keyboard focus to the "aqlCodTbx" edit text after either of two specific menu commands
 * runs. The before-click handler stores the current form in mForm, and the after-click handler
 * reads that stored form back. The after-click handler therefore depends on the before-click
 * handler having run for the same menu click. Every other menu ID is ignored by both handlers.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.Forms;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using PFormDataEvent = CylaLia.Core.UI.Events.PFormDataEvent;
using PBeforeAction = CylaLia.Core.UI.Events.PBeforeAction;
using PAfterAction = CylaLia.Core.UI.Events.PAfterAction;
using PMenuEvent = CylaLia.Core.UI.Events.PMenuEvent;
using PMouseEvent = CylaLia.Core.UI.Events.PMouseEvent;
using PSBOApplication = CylaLia.Core.UI.Events.PSBOApplication;
using PRightClickEvent = CylaLia.Core.UI.Events.PRightClickEvent;
using EnableEvent = CylaLia.Core.UI.Attributes.EnableEvent;
using ApplicationItemEvent = CylaLia.Core.UI.Events.ApplicationItemEvent;
using ApplicationFormDataEvent = CylaLia.Core.UI.Events.ApplicationFormDataEvent;
using ApplicationMenuEvent = CylaLia.Core.UI.Events.ApplicationMenuEvent;
using ApplicationSBOEvent = CylaLia.Core.UI.Events.ApplicationSBOEvent;
using ApplicationContextMenuEvent = CylaLia.Core.UI.Events.ApplicationContextMenuEvent;
using ApplicationRightClickEvent = CylaLia.Core.UI.Events.ApplicationRightClickEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // These two menu IDs must match the pair tested in OnMenuClickAfter; otherwise the
            // form is stored but never used, or the after-click handler reads a stale or unset
            // mForm.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is captured here because OnMenuClickAfter uses this stored value, not
                // its own menuEvent.CurrentForm.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The item is found by its UID, so renaming that edit text on the form means
                // changing this string too.
                FormTools.SetFocusOnEditTextItem(mForm, "aqlCodTbx");
            }
        }
    }
}
