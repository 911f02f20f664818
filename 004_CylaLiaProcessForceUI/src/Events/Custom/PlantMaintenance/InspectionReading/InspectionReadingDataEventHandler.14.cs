/*
 * Handles SAP Business One form data events for inspection reading forms, routing add, update,
 * delete and load through an object built by UdoFactoryClass. Each Before handler stores the
 * current form and a new object in the inherited TemporaryForm and TemporaryUdo, freezes the form
 * and loads the object from it. The matching After handler reuses that shared state, passes
 * ActionSuccess to AfterAdd, AfterUpdate or AfterDelete, then unfreezes and releases the form. So
 * a Before call must come before its After call on the same handler instance. The load handler
 * keeps its form and object in local variables instead of this shared state.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using InspectionReadingDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
  [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
    public InspectionReadingDataEventHandler() : base()
    {
    }

    [Log]
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Kept in shared fields so OnFormDataAddAfter can reuse this exact form and object; when no
      // exception occurs, the form stays frozen until that handler unfreezes it.
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_InspRead);
      try
      {
        TemporaryForm.Freeze(true);
        ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
        ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
      }
      catch (Exception ex)
      {
        // On failure the form is unfrozen and released right away, and SetBubbleEvent(false, …)
        // cancels the add and shows the exception message.
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
        this.SetBubbleEvent(false, ex.Message);
      }
    }

    [Log]
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);

      }
      catch (Exception ex)
      {
        // Errors are shown and logged but not rethrown, so the finally block still unfreezes and
        // releases the form frozen in OnFormDataAddBefore.
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
      }
    }

    [Log]
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Same pattern as the add path: the form stays frozen until OnFormDataUpdateAfter when
      // loading succeeds.
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_InspRead);
      try
      {
        TemporaryForm.Freeze(true);
        ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
        ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
      }
      catch (Exception ex)
      {
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
        this.SetBubbleEvent(false, ex.Message);
      }
    }

    [Log]
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);

        ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
        // After the object is written back to the form, the user data source "Load" is set to "3".
        var dataSources = TemporaryForm.DataSources;
        var userDataSources = dataSources.UserDataSources;

        try
        {
          try
          {
            // Item is tried first; if it throws for any reason, the catch adds "Load" as a short
            // number of size 5 and sets the same value.
            UserDataSource userDataSource = userDataSources.Item("Load");
            try
            {
              userDataSource.ValueEx = "3";
            }
            finally
            {
              Memory.ReleaseComObject(userDataSource);
            }
          }
          catch
          {
            UserDataSource workOrderMultiEditStatusDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            try
            {
              workOrderMultiEditStatusDataSource.ValueEx = "3";
            }
            finally
            {
              Memory.ReleaseComObject(workOrderMultiEditStatusDataSource);
            }
          }
        }
        finally
        {
          // The collection wrappers are released in reverse order of acquisition, even when
          // setting the value fails.
          Memory.ReleaseComObject(userDataSources);

          Memory.ReleaseComObject(dataSources);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
      }
    }

    [Log]
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_InspRead);
      // Marks a vetoed delete; the form is released here only in that case, because otherwise
      // OnFormDataDeleteAfter still uses TemporaryForm and releases it itself.
      bool cancelled = false;
      try
      {
        TemporaryForm.Freeze(true);
        ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
        // When CanDelete returns false, the object's ErrorDescription becomes the message that
        // cancels the delete.
        if (!TemporaryUdo.CanDelete())
        {
          this.SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
          cancelled = true;
        }
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
        cancelled = true;
      }
      finally
      {
        // Unlike add and update, the form is always unfrozen here, so it is not frozen between the
        // two delete events.
        TemporaryForm.Freeze(false);
        if (cancelled)
          Memory.ReleaseComObject(TemporaryForm);
      }
    }

    [Log]
    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        TemporaryForm.Freeze(false);
        // Releases the TemporaryForm kept by OnFormDataDeleteBefore when the delete was not
        // cancelled.
        Memory.ReleaseComObject(TemporaryForm);
      }
    }

    [Log]
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      IInspectionReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_InspRead);
      try
      {
        form.Freeze(true);
        ((UIUDOBean)udo).LoadFromForm(form);
        ((UIUDOBean)udo).LoadToFormAfterLoad(form);
        // UISetFormControls receives the object after it has been loaded from the form.
        InspectionReadingDocument.UISetFormControls(form, udo);
        // Any mode other than view becomes OK mode; for example, a form in find or add mode ends
        // in OK mode, while view mode stays unchanged.
        if (form.Mode != BoFormMode.fm_VIEW_MODE)
          form.Mode = BoFormMode.fm_OK_MODE;
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        form.Freeze(false);
        Memory.ReleaseComObject(form);
      }
    }

    [Log]
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only events whose FormTypeEx equals the same string given to EnableEvent reach the
      // handlers above.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
    }
  }
}
