/*
 * Puts keyboard focus on the "insCodTbx" edit text after either of two menu commands: the
 * before-click handler saves the current form in mForm, and the after-click handler reads that
 * field, so both must run for the same click.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    using API.UI.Tools;
    using Core.UI.Attributes;
    using Core.UI.Events;

    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_InsNcmr", so both menu overrides only fire for
    /// that form.
    /// </summary>
    [EnableEvent("DORBEFEN_InsNcmr")]
    internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {

                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                { 
                    // Other menu IDs leave mForm unchanged, so it may still hold a form from an
                    // earlier click.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
