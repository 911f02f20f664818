/*
 * Handles two context menu items on the form named in the attribute. The before-click handler
 * stores the current form in mForm, and the after-click handler uses that stored form to move
 * focus to the CmpCodTbx edit box.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The after-click handler reads mForm, so it must be stored here, before the menu
                // action runs.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    mForm = menuEvent.CurrentForm;
            }
            catch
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
                    // This uses the form stored during the matching before-click event rather than
                    // reading the current form again.
                    FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
