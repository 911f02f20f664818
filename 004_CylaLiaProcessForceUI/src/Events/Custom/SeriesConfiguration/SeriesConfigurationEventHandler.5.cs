/*
 * When item "1" is clicked on a form of type "DORBEFEN_SrsConf" in update mode, the form's
 * settings are saved to the database before the click goes on. If the save fails, the error is
 * reported and the click is cancelled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages.Dialogs;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.DI.Tools.SeriesConfiguration.SeriesConfigurationSettings;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Tools.SeriesConfiguration;

namespace CylaLia.ProcessForce.UI.Events.Custom.SeriesConfiguration
{
   [EnableEvent("DORBEFEN_SrsConf")]
   class SeriesConfigurationEventHandler : ApplicationItemEvent
   {
      public SeriesConfigurationEventHandler()
      {
      }
      public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
      {
         Form form = itemEvent.CurrentForm;
         // The finally releases the COM form object on every path, including when the save throws
         // or the item is not "1".
         try
         {
            if (itemEvent.ItemUID == "1")
            {
               if (form.Mode == BoFormMode.fm_UPDATE_MODE)
               {
                  try
                  {
                     SeriesConfigurationManager.SaveToDatabase(form);
                  }
                  catch (Exception ex)
                  {
                     ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                     // Cancelling keeps the click from going on after a save that failed.
                     SetBubbleEvent(false);
                  }
               }
            }
         }
         finally
         {
            Memory.ReleaseComObject(form);
         }
      }
      public override bool HandleEvent(ref PItemEvent itemEvent)
      {
         return itemEvent.FormTypeEx == "DORBEFEN_SrsConf";
      }
   }
}
