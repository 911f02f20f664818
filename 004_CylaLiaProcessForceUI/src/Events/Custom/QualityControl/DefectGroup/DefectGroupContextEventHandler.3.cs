/*
 * Sets the cursor on the defCodTbx edit text after either of two context menu IDs is clicked. The
 * before handler stores the event's current form in mForm, and the after handler reads that stored
 * form, so it relies on the before call for the same menu having run first.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DefectGrp")]

    internal class DefectGroupContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Kept in mForm because OnMenuClickAfter focuses this stored form, not its own
                    // event's form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
