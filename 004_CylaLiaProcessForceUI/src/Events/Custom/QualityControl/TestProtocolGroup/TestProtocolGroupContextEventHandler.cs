/*
 * Handles context menu clicks for the form type named in the EnableEvent attribute: for menu IDs
 * 1281 and 1282 it remembers the current form before the click and, after it, puts the cursor in
 * that form's tpgCodTbx edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Practical;
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    class TestProtocolGroupContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Set only in OnMenuClickBefore and read in OnMenuClickAfter, so the after step depends on
        /// the before step having run for the same menu ID.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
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
                    mForm.SetFocusOnEditTextItem("tpgCodTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
