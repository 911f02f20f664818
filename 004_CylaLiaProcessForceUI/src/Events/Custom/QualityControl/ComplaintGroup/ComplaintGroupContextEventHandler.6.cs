/*
 * Moves focus to the "CmpCodTbx" edit text after menu items "1281" or "1282" are clicked on this
 * handler's context. The before-click handler stores the current form, and the after-click handler
 * reads it back.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Contexts;
using CylaLia.Core.UI.Menus;
using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    [LogExceptions]
    class ComplaintGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281"
                || menuEvent.MenuUID == "1282")
            {
                // Stored here so the after-click handler can reach the same form.
                mForm = menuEvent.CurrentForm;
            }
        }

        // ReSharper disable once InconsistentNaming
        private Form mForm;
        /// <summary>
        /// This relies on the before-click handler having set mForm for the same menu click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281"
                || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
            }
        }
    }
}
