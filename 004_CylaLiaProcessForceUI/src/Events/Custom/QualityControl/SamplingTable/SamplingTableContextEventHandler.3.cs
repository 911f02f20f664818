/*
 * Returns focus to the sampCodTbx edit text after menu 1281 or 1282 runs on a DORBEFEN_SamplingTbl
 * form, using the form that the before-handler saved in mForm.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if(menuEvent.MenuUID=="1281" || menuEvent.MenuUID=="1282")
            {
                // Saved here because the after-handler reads mForm, so it needs this before-step
                // to have run first.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "sampCodTbx");
            }
        }
    }
}
