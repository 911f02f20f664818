/*
 * Watches two menu commands on the reason form: before either runs, it records the current form,
 * and after it finishes it puts keyboard focus in that form's rsnCodTbx edit box.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal class ReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Uses the form saved in the before handler for the same two menu IDs.
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
        }
    }
}
