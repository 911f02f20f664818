/*
 * Handles the data events of the pick receipt form (add, update, delete and load) by mapping each
 * one onto a single shared pick receipt object. Before-events clear that object, read the form
 * into it and run checks. When a check fails they veto the action with SetBubbleEvent(false,
 * message). After-events pass the action's success to the object and write its state back to the
 * form. A serial or batch quantity mismatch, thrown directly or wrapped as an inner exception,
 * opens a selector at the first line managed by serial ("S") or batch ("B").
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
  [EnableEvent("DORBEFEN_PickReceipt")]
  partial class PickReceiptDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Built by the factory on first access and then reused for every later event on this handler
    /// instance, which is why each before-event and the after-load handler call Clean before
    /// loading the form.
    /// </summary>
    IPickReceipt udo
    {
      get { if (_udo == null)_udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt); return _udo; }
      set { _udo = value; }
    }

    /// <summary>
    /// Runs before a new pick receipt is saved: the active form is copied into the object, and
    /// LoadToFormBeforeAdd decides whether the add goes ahead, supplying ErrorDescription as the
    /// refusal message.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form CurrentForm;

      try
      {
        CurrentForm = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          // Freezing stops the form redrawing while the object writes to it; the finally block
          // unfreezes it even when a check throws.
          CurrentForm.Freeze(true);
          // Clean drops whatever the shared object kept from an earlier event, so values from
          // another record cannot leak into this one.
          udo.Clean();
          (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(CurrentForm, true);
          if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(CurrentForm))
            SetBubbleEvent(false,udo.ErrorDescription);      
        }
        catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
        {
          // Vetoes the add, then opens the selector on the first serial-managed line so the user
          // can correct the serial quantities there.
          SetBubbleEvent(false, ex.Message);
          CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
        }
        catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
        {
          SetBubbleEvent(false, ex.Message);
          CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false,ex.Message);
          // A mismatch can also arrive wrapped in another exception; its inner exception decides
          // which selector opens, and any other error only vetoes with its message.
          if (ex.InnerException != null)
          {
            if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
            {
              CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));              
            }
            if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
            {
              CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));              
            }
          }
        }
        finally
        {
          CurrentForm.Freeze(false);
        }

      }
      catch (Exception ex)
      {
        // Rethrowing with a bare throw keeps the original stack trace; this catches failures of
        // reading the active form or of the inner finally.
        throw;
      }
    }

    /// <summary>
    /// Empties the rows of the four named data tables on the given form; if one is missing, Item
    /// throws and the exception is passed on unchanged.
    /// </summary>
    public static void ClearLicencePlateDataTables(SAPbouiCOM.Form frm)
    {
      try
      {
        foreach (string datatableid in new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
          frm.DataSources.DataTables.Item(datatableid).Rows.Clear();
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {

      SAPbouiCOM.Form CurrentForm;
      try
      {
        CurrentForm = businessObjectInfo.CurrentForm;
        (udo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
        try
        {
          CurrentForm.Freeze(true);
        }
        finally
        {
          CurrentForm.Freeze(false);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Before an update the order is fixed: load the form, generate pick items for all lines,
    /// validate picked quantities and write the object back to the form; only then are the veto
    /// checks made.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form CurrentForm;
      try
      {
        CurrentForm = ConnectionHolder.Application.Forms.ActiveForm;

        try
        {
          udo.Clean();
          (udo as API.Core.UIUDOBean).LoadFromForm(CurrentForm, true);
          // A false result vetoes the update below with no message, after LoadToForm has already
          // written the object back to the form.
          bool alreadyGeneratedRecordInLines = UI.Events.Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(CurrentForm, udo, true);
          (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
          (udo as API.Core.UIUDOBean).LoadToForm(CurrentForm);
          if (!alreadyGeneratedRecordInLines)
          {
            SetBubbleEvent(false);
            return;
          }
          string errorMessage;
          // ValidateInventoryLimits fills errorMessage when a limit is broken; the update is then
          // vetoed with that text and LoadToFormBeforeUpdate is skipped.
          if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out errorMessage))
          { SetBubbleEvent(false, errorMessage); return; }

          if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(CurrentForm))
            SetBubbleEvent(false, udo.ErrorDescription);
        }
        catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
        {
          SetBubbleEvent(false, ex.Message);
          CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
        }
        catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
        {
          SetBubbleEvent(false, ex.Message);
          CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false, ex.Message);
          if (ex.InnerException != null)
          {
            if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
            {
              CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));              
            }
            if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
            {
              CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.ShowSelector(CurrentForm, udo, CylaLia.ProcessForce.UI.Events.Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));              
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// After an update, errors can no longer veto anything, so they are only shown as a short error
    /// on the status bar.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form CurrentForm;
      try
      {
        CurrentForm = businessObjectInfo.CurrentForm;
        try
        {
          (udo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);        
          (udo as API.Core.UIUDOBean).LoadToForm(CurrentForm);
          try
          {
            // Sets the "Load" user data source to "1"; if Item throws because the source is not
            // yet on the form, the catch adds it as a short number of size 5 and sets it again.
            CurrentForm.DataSources.UserDataSources.Item("Load").Value = "1";
          }
          catch
          {
            CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            CurrentForm.DataSources.UserDataSources.Item("Load").Value = "1";
          }
        }
        catch (Exception ex)
        {
          ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Before a delete, the form is read into the object and CanDelete decides; any exception also
    /// vetoes the delete with its message.
    /// </summary>
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form CurrentForm;
      try
      {
        CurrentForm = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          CurrentForm.Freeze(true);
          udo.Clean();
          (udo as API.Core.UIUDOBean).LoadFromForm(CurrentForm);
          if (!((API.Core.IUDOBean)udo).CanDelete())
          {
            SetBubbleEvent(false,udo.ErrorDescription);
          }
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          CurrentForm.Freeze(false);
        }

      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Nothing is done before a record loads; the empty try only rethrows.
    /// </summary>
    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {

      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// After a record is shown, the object re-reads the form and LoadToFormAfterLoad writes its
    /// result back.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form CurrentForm;
      try
      {
        CurrentForm = businessObjectInfo.CurrentForm;
        try
        {
          CurrentForm.Freeze(true);
          udo.Clean();
          (udo as API.Core.UIUDOBean).LoadFromForm(CurrentForm);
          (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(CurrentForm);
        }
        catch (Exception ex)
        {
          // Errors are displayed through ExceptionHandler rather than thrown, so a failure here
          // leaves the loaded record on screen.
          ExceptionHandler.DisplayException(ex.Message, ex, false);
        }
        finally
        {
          CurrentForm.Freeze(false);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_PickReceipt"; the
        // comparison is case-sensitive.
        return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
