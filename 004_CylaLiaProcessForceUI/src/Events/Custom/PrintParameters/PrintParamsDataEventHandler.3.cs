/*
 * Reacts to data events on print-parameter forms: HandleEvent admits one form type, and of the
 * data hooks only the add-before one does any work, freezing the form and unfreezing it in a
 * finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Tools;

  internal class PrintParamsDataEventHandler : ApplicationDataEvent
  {
    public PrintParamsDataEventHandler() { }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {        
        form.Freeze(true);
      }
      catch (System.Exception e)
      {
        // If freezing throws, the exception text is shown on the status bar and
        // SetBubbleEvent(false) keeps the add from going on.
        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
        SetBubbleEvent(false);
      }
      finally
      {
        // Runs whether or not the freeze threw, so the form is unfrozen on both paths.
        form.Freeze(false);
      }
    }

    /// <summary>
    /// This hook and the update and delete ones below are empty, so those events pass through with
    /// no action here.
    /// </summary>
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
      // Only events from the form type "DORBEFEN_PrtParams" are handled; every other form's data
      // events pass through this handler untouched.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
    }
  }
}
