/*
 * When either of two menu entries is clicked, this handler remembers the current form before the
 * click is processed, then moves focus to that form's "insCodTbx" edit text afterwards. The after
 * handler depends on the before handler having run first, because it reads the form from a shared
 * field.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only OnMenuClickBefore assigns this field, so it holds null or the last form captured.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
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
                    // The menu IDs checked here must match the before handler so that mForm is
                    // set.
                    FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
      
    }
}
