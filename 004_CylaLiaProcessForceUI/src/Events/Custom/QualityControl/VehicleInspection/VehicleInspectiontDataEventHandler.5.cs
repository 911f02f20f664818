/*
 * Handles the data events of the vehicle inspection form. Before an add, update or delete, it
 * builds a vehicle inspection document from the form's current values through the UDO factory and
 * lets that document prepare or check the form. If the document refuses or an exception is thrown,
 * the event is cancelled with a translated message. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them back, so the after handler depends on the before handler having
 * run for the same update. After a load, it fills a default object type and sets the form mode.
 */
using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
  [EnableEvent("DORBEFEN_VehInsp")]
  [ExtremeDebug("CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection.VehicleInspectiontDataEventHandler", Category = "Events")]
  internal partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
  {
    public VehicleInspectiontDataEventHandler()
    {
    }

    /// <summary>
    /// Runs before the add is committed. Setting the bubble event to false stops the add, and the
    /// message carries either the document's error description or the exception text.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;

      try
      {
        form.Freeze(true);
        var udo = (IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
        ((UIUDOBean)udo).LoadFromForm(form, loadChildrens: true);
        // The form's values, children included, are loaded into the document first, so
        // LoadToFormBeforeAdd works on the form's current state. A false return means the add must
        // not go ahead.
        var loadToFormBeforeAddResult = ((UIUDOBean)udo).LoadToFormBeforeAdd(form);
        if (loadToFormBeforeAddResult == false)
        {
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
        }
      }
      catch (Exception e)
      {
        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        form.Freeze(false);
        // Released in the finally block so the form COM object is freed whether the add succeeds,
        // is cancelled or throws.
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this same form
        // and document once the update has been committed.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = (IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
        var loadToFormBeforeUpdateResult = ((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm);
        if (loadToFormBeforeUpdateResult == false)
        {
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
        }
      }
      catch (Exception e)
      {
        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
    }

    /// <summary>
    /// First writes the document stored by OnFormDataUpdateBefore back into the stored form.
    /// Failures here are only reported on the status bar, because the update has already happened
    /// and cannot be cancelled.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
        tempForm.Freeze(false);
      }
      catch (Exception e)
      {
        tempForm.Freeze(false);
        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
      }

      var form = businessObjectInfo.CurrentForm;

      try
      {
        form.Freeze(true);
        // Only a successful update switches the form to OK mode and sets the "Load" user data
        // source.
        if (businessObjectInfo.ActionSuccess)
        {
          form.Mode = BoFormMode.fm_OK_MODE;
          try
          {
            form.DataSources.UserDataSources.Item("Load").Value = "4";
          }
          catch
          {
            // Item throws when the form has no "Load" user data source yet, so this path creates
            // it as a short number of size 5 and then sets the same value.
            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            form.DataSources.UserDataSources.Item("Load").Value = "4";
          }
        }
      }
      finally
      {
        form.Freeze(false);
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;

      try
      {
        form.Freeze(true);
        var udo = (IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
        ((UIUDOBean)udo).LoadFromForm(form, loadChildrens: true);
        // CanDelete judges the document built from the form. A false result cancels the deletion
        // with a fixed message, while an exception cancels it with the exception text.
        if (udo.CanDelete() == false)
        {
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
        }
      }
      catch (Exception e)
      {
        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        form.Freeze(false);
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      var udo = (IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);

      try
      {
        form.Freeze(true);
        ((UIUDOBean)udo).LoadFromForm(form, loadChildrens: true);
        // An empty or whitespace object type is replaced with "20" before LoadToFormAfterLoad
        // writes the document back to the form.
        if (string.IsNullOrWhiteSpace(udo.U_ObjType))
        {
          udo.U_ObjType = "20";
        }
        ((UIUDOBean)udo).LoadToFormAfterLoad(form);

        // A form in view mode keeps that mode, and any other mode becomes OK mode, so the freshly
        // loaded record starts in OK mode.
        if (form.Mode != BoFormMode.fm_VIEW_MODE)
        {
          form.Mode = BoFormMode.fm_OK_MODE;
        }
      }
      catch (Exception e)
      {
        // Load errors are only shown on the status bar, since this after-event has nothing to
        // cancel.
        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        form.Freeze(false);
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      // Only events from the DORBEFEN_VehInsp form type reach these handlers.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
    }
  }
}
