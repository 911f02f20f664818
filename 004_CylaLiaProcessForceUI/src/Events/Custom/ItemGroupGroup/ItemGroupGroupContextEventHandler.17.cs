/*
 * Puts keyboard focus on the "oprCodBox" edit text after menu command "1281" or "1282" runs, using
 * the same two-step pattern as the expiry date template handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.SwitchMode;
using CylaLia.Core.UI.Views;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Forms.ProductionProcess.Default;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    #region Menu Events

    #region Context Menu 'Edit'

    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Uses the form saved by OnMenuClickBefore, so the before-click step must already have
            // run for the same menu UID.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
        }
    }

    #endregion

    #endregion
}
