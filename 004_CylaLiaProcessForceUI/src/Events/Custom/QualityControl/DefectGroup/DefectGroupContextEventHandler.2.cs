/*
 * Two handlers on one menu event share a form field: before either of two menu ids runs, the
 * current form is saved, and after it runs, focus moves to the defCodTbx edit text on that saved
 * form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Set only in OnMenuClickBefore and read in OnMenuClickAfter, so it stays null until a
        /// matching before event has run.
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
                    FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
                }
            }
            catch (Exception)
            {
                // Rethrows the exception with its stack trace unchanged.
                throw;
            }
        }
    }
}
