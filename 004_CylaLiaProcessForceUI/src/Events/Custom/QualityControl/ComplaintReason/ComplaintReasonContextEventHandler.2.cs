/*
 * Does the same for DORBEFEN_ComplaintRsn forms: when menu 1281 or 1282 is clicked, the
 * before-handler saves the current form in mForm, and the after-handler uses that saved form to
 * focus the CmpCodTbx edit text.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    using SAPbouiCOM;

    using CylaLia.Core;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Database.Settings;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.API;
 
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintRsn")]
    internal class ComplaintReasonContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Set only in OnMenuClickBefore and read in OnMenuClickAfter, so it carries the form
        /// reference across the two halves of one menu click.
        /// </summary>
        private SAPbouiCOM.Form mForm;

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
                FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
            }
        }
    }
}
