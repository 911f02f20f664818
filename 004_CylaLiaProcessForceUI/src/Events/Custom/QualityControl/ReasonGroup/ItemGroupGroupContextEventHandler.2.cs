/*
 * Puts focus on the "rsnCodTbx" edit text after a click on menu 1281 or 1282. The before-click
 * handler stores the form in mForm for the after-click handler to use, so the after step depends
 * on the before step having run for the same click.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasonGrp")]
    internal class ItemGroupGroupContextEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Set only in OnMenuClickBefore for menus 1281 and 1282. It holds the last form captured
        /// there and stays null until one of those menus is first clicked.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved before the click instead of menuEvent.CurrentForm.
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
            }
        }
    }
}
