/*
 * Keeps the form on which menu 1281 or 1282 is clicked, and after that click finishes moves focus
 * to the form's "tpgCodTbx" edit text.
 */
using System.Windows.Forms;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal class TestPropertyGroupContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-handler reads mForm, so it needs this to have run first for the same
                // menu UID.
                mForm = menuEvent.CurrentForm;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This runs after the click has been processed.
                FormTools.SetFocusOnEditTextItem(mForm, "tpgCodTbx");
            }
        }
    }
}
