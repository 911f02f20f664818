/*
 * Checks and syncs Inspection Level form data with a typed UDO document during SAP Business One
 * form data events. Each handler builds a new IInspectionLevel from UdoFactoryClass, fills it from
 * the form, then lets it check the data or write values back. A false result or an exception
 * cancels the event through SetBubbleEvent with a translated message and registers the error.
 * Updates span two calls that share the fields tempForm and tempUdo: OnFormDataUpdateBefore sets
 * them, and OnFormDataUpdateAfter reads them, writes the UDO back to the form and releases the
 * form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
  [EnableEvent("DORBEFEN_InspectionLvl")]
  partial class InspectionLevelDataEventHandler : ApplicationDataEvent
  {
    public InspectionLevelDataEventHandler()
    {
    }

    /// <summary>
    /// Cancels the add when the UDO filled from the form rejects the data, passing the UDO's
    /// ErrorDescription as the detail of the translated message.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          // A new UDO is created for each event, so nothing from an earlier event is carried into
          // this check.
          IInspectionLevel typedUdo = (IInspectionLevel) UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
          ((UIUDOBean) typedUdo).LoadFromForm(form, true);
          // LoadFromForm must run first so that LoadToFormBeforeAdd checks the values the user
          // entered.
          if (!((UIUDOBean) typedUdo).LoadToFormBeforeAdd(form))
            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object) ((IUDOBean) typedUdo).ErrorDescription));
        }
        catch (System.Exception ex)
        {
          // Any exception also cancels the add; the message is shown to the user and the exception
          // is registered with its stack.
          this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object) ex.Message));
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          // The finally block runs after success, a rejected add or an exception, so the form is
          // unfrozen and released on each of these paths.
          form.Freeze(false);
          Memory.ReleaseComObject((object) form);
        }
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Nothing runs after an add; any exception is rethrown unchanged.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this same form
          // and UDO instead of building new ones.
          tempForm = businessObjectInfo.CurrentForm;
          // The as cast yields null for a result of another type; the call on the next line then
          // throws, and the catch below cancels the update.
          tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
          ((UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
          if (!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
          {
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean) tempUdo).ErrorDescription));
            // The form is released here only when the update is rejected; on success it stays held
            // for the after-update handler.
            Memory.ReleaseComObject((object) tempForm);
          }
        }
        catch (System.Exception ex)
        {
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
          Memory.ReleaseComObject((object) tempForm);
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Errors here go to the status bar rather than through SetBubbleEvent. The finally block
    /// releases tempForm whether LoadToForm succeeds or fails.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          ((UIUDOBean) tempUdo).LoadToForm(tempForm);
          // Unfreezes the form frozen elsewhere; the update-before step never calls Freeze itself,
          // and the form is released below.
          tempForm.Freeze(false);
        }
        catch (System.Exception ex)
        {
          tempForm.Freeze(false);
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) ex.Message);
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          Memory.ReleaseComObject((object) tempForm);
        }
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          IInspectionLevel typedUdo = (IInspectionLevel) UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
          ((UIUDOBean) typedUdo).LoadFromForm(form, true);
          // A false CanDelete cancels the delete with a fixed message that carries no detail text.
          if (!((IUDOBean) typedUdo).CanDelete())
            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
        }
        catch (System.Exception ex)
        {
          this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", (object) ex.Message));
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Memory.ReleaseComObject((object) form);
        }
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          IInspectionLevel typedUdo = (IInspectionLevel) UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
          ((UIUDOBean) typedUdo).LoadFromForm(form, true);
          ((UIUDOBean) typedUdo).LoadToFormAfterLoad(form);
          // Resets the mode so that values written by LoadToFormAfterLoad do not leave the form in
          // a changed state; a form in view mode keeps that mode.
          if (form.Mode != BoFormMode.fm_VIEW_MODE)
            form.Mode = BoFormMode.fm_OK_MODE;
        }
        catch (System.Exception ex)
        {
          // A load cannot be cancelled here, so errors are only shown and registered.
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", (object) ex.Message);
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Memory.ReleaseComObject((object) form);
        }
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Filters this handler to data events raised by forms of type "DORBEFEN_InspectionLvl", the same
    /// id given to EnableEvent; events from other form types are not handled here.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The comparison is exact and case-sensitive.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
      }
      catch (System.Exception)
      {
        throw;
      }
    }
  }
}
