/*
 * For menu items "1281" and "1282" on the defect-group form, saves the current form before the
 * click runs, then afterwards focuses its "defCodTbx" edit text, handing the form over through
 * mForm.
 */
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Runs only for the form type "DORBEFEN_DefectGrp", the defect-group screen.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Saved here because the after-handler reads mForm, not menuEvent.CurrentForm.
                    mForm = menuEvent.CurrentForm;
                }

            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form saved by OnMenuClickBefore; if that handler did not run for
                    // this click, mForm holds an older or unset form.
                    FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
                }

            }
            catch
            {
                throw;
            }
        }
    }
}
