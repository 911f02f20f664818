/*
 * On the Add and Find menu commands, this handler stores the current form before the command runs
 * and afterwards moves focus to that form's CodeEdt edit text. The two overrides pass the form
 * between them through the base class's mForm field.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_EvalTemplate")]

    class ExpiryDateEvalTemplateContextEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") //Add and Find Mode
                {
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
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") //Add and Find Mode
                {
                    // Uses the form stored by OnMenuClickBefore. If that step did not run for this
                    // click, mForm still holds whatever an earlier call left there.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
