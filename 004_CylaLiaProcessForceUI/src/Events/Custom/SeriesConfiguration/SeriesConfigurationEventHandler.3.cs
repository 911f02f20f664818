/*
 * Saves the series configuration to the database when item "1" is clicked on a form in update
 * mode, before SAP processes the click. A failed save is shown to the user and the click is
 * cancelled. The handler runs only for forms whose FormTypeEx matches
 * FormSeriesConfiguration.FormType, as decided by HandleEvent.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;

namespace CylaLia.ProcessForce.UI.Events.Custom.SeriesConfiguration
{
    [EnableEvent("DORBEFEN_SrsConf")]
    class SeriesConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);

            var form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    // In any other form mode nothing is saved, but the finally block still
                    // releases the form.
                    if (!form.Mode.Equals(SAPbouiCOM.BoFormMode.fm_UPDATE_MODE))
                        return;

                    try
                    {
                        SeriesConfigurationManager.SaveToDatabase(form);
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                        // Cancelling bubbling stops SAP's own handling of the click after a failed
                        // save.
                        SetBubbleEvent(false);
                    }

                }
            }
            finally
            {
                // Runs on every click on this form type, early return included, so the form's COM
                // reference is always released.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            return itemEvent.FormTypeEx == FormSeriesConfiguration.FormType ? true : false;

        }
    }
}
