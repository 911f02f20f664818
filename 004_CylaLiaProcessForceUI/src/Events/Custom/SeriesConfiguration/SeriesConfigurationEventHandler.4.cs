/*
 * Saves series configuration data from the form before a click on item "1" goes on, for forms of
 * type DORBEFEN_SrsConf. The save runs only in update mode, and any exception from it is shown to
 * the user and the event's bubble flag is set to false. The form's COM reference is released in
 * finally on every path.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;
using CylaLia.ProcessForce.UI.HelperClasses.FormActions.SeriesConfiguration;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SeriesConfiguration
{
    [EnableEvent("DORBEFEN_SrsConf")]
    class SeriesConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "1":
                        // Other modes return at once, and the finally block still runs.
                        if (form.Mode != BoFormMode.fm_UPDATE_MODE)
                            return;

                        try
                        {
                            SeriesConfigurationManager.SaveToDatabase(form);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits handling to the series configuration form type.
            return itemEvent.FormTypeEx == "DORBEFEN_SrsConf";
        }
    }
}
