/*
 * Remembers the current form when menu 1281 or 1282 is clicked on a DORBEFEN_ComplaintGrp form,
 * then, once that menu action has run, puts the cursor in the CmpCodTbx edit text. The
 * before-handler stores the form in mForm and the after-handler reads it back, so the two must
 * fire in that order.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    using SAPbouiCOM;

    using CylaLia.Core;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintGrp")]
    internal class ComplaintGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || (menuEvent.MenuUID == "1282"))
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || (menuEvent.MenuUID == "1282"))
            {
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
            }
        }
    }
}
