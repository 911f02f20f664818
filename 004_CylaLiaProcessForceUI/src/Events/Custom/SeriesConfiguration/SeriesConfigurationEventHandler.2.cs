/*
 * Handles clicks on forms of type "DORBEFEN_SrsConf". When item "1" is clicked while the form is
 * in update mode, it saves the series configuration through SeriesConfigurationManager before the
 * click goes on. If the save throws, the error is shown and the click is cancelled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;
using CylaLia.ProcessForce.UI.Utils;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SeriesConfiguration
{
    [EnableEvent("DORBEFEN_SrsConf")]
    internal class SeriesConfigurationEventHandler : ApplicationItemEvent
    {
        public SeriesConfigurationEventHandler() : base()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            try
            {

                if (itemEvent.ItemUID == "1")
                {
                    // Outside update mode the click passes through untouched.
                    if (currentForm.Mode != BoFormMode.fm_UPDATE_MODE)
                    {
                        return;
                    }
                    try
                    {
                        SeriesConfigurationManager.SaveToDatabase(currentForm);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        // Cancelling the event stops item 1's default action from running after a
                        // failed save.
                        SetBubbleEvent(false);
                    }
                }


            }
            finally
            {
                // This runs on every path, including the early return, so the form reference taken
                // at the start is always released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SrsConf";
        }
    }
}
