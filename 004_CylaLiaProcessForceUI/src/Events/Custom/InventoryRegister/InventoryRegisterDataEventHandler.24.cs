/*
 * Checks and refreshes inventory register forms around the add, update, delete and load data
 * events. Each handler gets a new inventory register document from UdoFactoryClass and fills it
 * from the form. It then either checks the document or writes it back into the form. A failed
 * check or an exception shows a status bar message, and in the before-events also calls
 * SetBubbleEvent(false) to cancel the operation. An update spans two calls: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so
 * the before-event must run first for the same form.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
  /// <summary>
  /// The attribute ties this handler to the DORBEFEN_InvReg form type, and HandleEvent checks the
  /// same type again.
  /// </summary>
  [EnableEvent("DORBEFEN_InvReg")]
  internal class InventoryRegisterDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
  {
    public InventoryRegisterDataEventHandler()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var currentForm = businessObjectInfo.CurrentForm;
      try
      {
        // Freezing stops the form from repainting while the document writes into it; the finally
        // block unfreezes it even after a cancel or an exception.
        currentForm.Freeze(true);
        var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
        (udo as UIUDOBean).LoadFromForm(currentForm);
        // LoadToFormBeforeAdd checks and prepares the document; false means the add must not go
        // ahead, and ErrorDescription holds the reason.
        if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
          SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The form and document are kept in fields so the after-update event can write this same
        // document back into the form.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
        (tempUdo as UIUDOBean).LoadFromForm(tempForm);
        if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
          SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Adds a "Load" user data source; any exception here is ignored so that the reload below
        // still runs.
        tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
      }
      catch { }
      // Writes the stored document back into the form after the update is saved, and unfreezes the
      // form on both the success path and the error path.
      try
      {
        (tempUdo as UIUDOBean).LoadToForm(tempForm);
        tempForm.Freeze(false);
      }
      catch (Exception ex)
      {
        tempForm.Freeze(false);
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      try
      {
        // Sets "Load" to "1" once the reload has been attempted; a failure here is also ignored.
        tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
      }
      catch { }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
        (udo as UIUDOBean).LoadFromForm(currentForm);
        // CanDelete decides whether the register may be removed; when it returns false, the delete
        // is cancelled and ErrorDescription is shown.
        if (!udo.CanDelete())
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
          SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The load has already happened by this point, so errors are only reported and the event is
      // not cancelled.
      var currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        // Round-trips the form through a new document so the document can refresh the form's
        // contents before the mode is set.
        API.Documents.InventoryRegister.IInventoryRegister udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
        (udo as UIUDOBean).LoadFromForm(currentForm);
        (udo as UIUDOBean).LoadToForm(currentForm);
        // A Draft register opens in OK mode, any other status in view mode.
        if (udo.U_Status != InventoryRegisterStatus.Draft)
          currentForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
        else
          currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    /// <summary>
    /// Only forms of type DORBEFEN_InvReg are handled, matching the EnableEvent attribute.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
  }
}
