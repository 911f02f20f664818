/*
 * Handles SAP Business One form data events for the operation time recording adjustment form. Each
 * handler builds a new adjustment document through the factory, fills it from the form, and lets
 * it decide whether the event proceeds or how the form is refreshed. Adds are always vetoed.
 * Before-update validates the data and writes it back to the form. After-update runs post-update
 * logic and reloads the form. Each handler freezes the form while it works and unfreezes it in a
 * finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Service;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
  /// <summary>
  /// Registers the handler for the same form type string that HandleEvent checks.
  /// </summary>
  [EnableEvent("DORBEFEN_OperTRecAdj")]
  public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
  {
    public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
    {
    }


    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Stop any UDO processing by SBO and exit the event   
      this.SetBubbleEvent(false);
      return;
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Nothing to do
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        IOperationTimeRecordingAdjustment adjustmentObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_OperationTimeRecordingAdjustment);

        adjustmentObj.LoadFromForm(form);
        // A false result cancels the update and reports the document's ErrorDescription. Otherwise
        // the event bubbles on to SBO.
        if (!adjustmentObj.LoadToFormBeforeUpdate(form))
          this.SetBubbleEvent(false, adjustmentObj.ErrorDescription);
        else
          this.SetBubbleEvent(true);
      }
      catch (Exception ex)
      {
        // Any exception, including one from the factory or LoadFromForm, also cancels the update
        // and shows its message.
        this.SetBubbleEvent(false, ex.Message);
      }
      finally { form.Freeze(false); }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Looks the form up by its FormUID through the application instead of using CurrentForm.
      var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
      try
      {
        form.Freeze(true);
        IOperationTimeRecordingAdjustment adjustmentObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;

        adjustmentObj.LoadFromForm(form);
        // ActionSuccess tells the document whether SBO's update really succeeded before the form
        // is reloaded from it.
        adjustmentObj.AfterUpdate(businessObjectInfo.ActionSuccess);
        adjustmentObj.LoadToForm(form);
        // This block has no catch, so an exception here propagates after the form is unfrozen.
        try
        {
          // Marks the form's "Load" user data source as 1. If reading the item throws, the source
          // is taken to be absent, created as a short number of size 5, and then set.
          form.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        catch
        {
          form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
          form.DataSources.UserDataSources.Item("Load").Value = "1";
        }
      }
      finally { form.Freeze(false); }
    }


    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      // The document is created before the try, so a failure in the factory is not turned into a
      // cancelled delete here.
      IOperationTimeRecordingAdjustment adjustmentObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_OperationTimeRecordingAdjustment);
      try
      {
        form.Freeze(true);
        adjustmentObj.LoadFromForm(form);
        // Only a failed CanDelete cancels the delete. When it passes, the bubble flag is left as
        // it was.
        if (!adjustmentObj.CanDelete())
        {
          this.SetBubbleEvent(false, adjustmentObj.ErrorDescription);
        }
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
      }
      finally { form.Freeze(false); }
    }


    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        IOperationTimeRecordingAdjustment adjustmentObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_OperationTimeRecordingAdjustment);
        adjustmentObj.LoadFromForm(form);
        // Round-trips the loaded data through the document so that its LoadToForm logic shapes
        // what the user sees.
        adjustmentObj.LoadToForm(form);
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    private void RefreshBaseForm(string docentry, string ObjectType)
    {
      // Find form with same type and refresh it
      FormOpener.FindFormAndRefresh(ObjectType, ObjectType == "DORBEFEN_OperTRecAdj" ? "@DORBEFEN_OATR" : "@DORBEFEN_OOTR", "DocEntry", docentry, ObjectType == "DORBEFEN_OperTRecAdj" ? ObjectTypes.pf_OperationTimeRecordingAdjustment : ObjectTypes.pf_OperationTimeRecordingAdjustment_prc);
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms of type "DORBEFEN_OperTRecAdj" are handled; the comparison is case-sensitive.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
    }
  }
}
