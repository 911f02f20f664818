/*
 * Handles data events for forms whose FormTypeEx is exactly "DORBEFEN_PrtParams", as decided by
 * HandleEvent. Only the add-before hook has a body: it freezes the form, reports any failure on
 * the status bar and passes false to SetBubbleEvent. The other add, update and delete hooks are
 * empty.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
   [Log]
   internal class PrintParamsDataEventHandler : ApplicationDataEvent
   {
      public PrintParamsDataEventHandler() : base()
      {
      }

      public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
         SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
         try
         {
            // The try holds only the freeze, so the form is unfrozen straight away.
            form.Freeze(true);
         }
         catch (Exception ex)
         {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            this.SetBubbleEvent(false);
         }
         finally
         {
            // This runs on success and failure alike, so the form never stays frozen.
            form.Freeze(false);
         }
      }

      public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
      }

      public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
      }

      public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
      }

      public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
      }
  
      public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
      {
         // The comparison is exact and case-sensitive, so any other form type gives false.
         bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
         return result;
      }
   }
}
