/*
 * Saves the DORBEFEN_SrsConf form's series configuration when item "1" is clicked in update mode,
 * before the click is processed further. A failed save is reported to the user and the click is
 * cancelled. HandleEvent limits this handler to that form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;
using CylaLia.ProcessForce.UI.Resources;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SeriesConfiguration
{
    [EnableEvent("DORBEFEN_SrsConf")]
    internal class SeriesConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    try
                    {
                        SeriesConfigurationManager.SaveToDatabase(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        // Cancelling the click stops item "1" from carrying on with its own action
                        // after the save has failed.
                        SetBubbleEvent(false);
                    }
                }
            }
            finally
            {
                // Runs on every path, including clicks on other items, so the form's COM reference
                // is always released.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SrsConf";
        }
    }
}
