/*
 * Handles data events on the meter reading form, pairing a "before" and an "after" handler for
 * each add, update and delete. Each "before" handler freezes the current form, creates a new meter
 * reading document and keeps both in instance fields. The matching "after" handler uses those
 * fields to finish the work, then unfreezes and releases the form. When a "before" step throws or
 * refuses, it cancels the operation through SetBubbleEvent with the error text. The load handler
 * uses only locals: it reloads the document, updates the form and sets the state of its controls.
 */
using System;

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.WindowsForm;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Analysis;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
  [EnableEvent("DORBEFEN_MeterRead")]
  class MeterReadingDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// These fields are shared between each "before" handler and its "after" handler. Every
    /// "before" call overwrites them, so each "after" handler depends on its "before" having run
    /// first for the same form.
    /// </summary>
    dynamic TemporaryUdo;
    Form TemporaryForm;
    public MeterReadingDataEventHandler()
    {

    }
    #region Add
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReadingDocument);
      try
      {
        // On success the form stays frozen and unreleased, because OnFormDataAddAfter still uses
        // it and ends the freeze there.
        TemporaryForm.Freeze(true);
        (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
        (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
      }
      catch (Exception ex)
      {
        // On failure the form is unfrozen and released here, and the add is cancelled with the
        // exception message.
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
        SetBubbleEvent(false, ex.Message);
      }
    }
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        // This runs whether AfterAdd succeeds or throws. It ends the freeze begun in
        // OnFormDataAddBefore and releases the stored form.
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
      }
    }
    #endregion
    #region Update
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReadingDocument);
      try
      {
        // As with add, the form stays frozen until OnFormDataUpdateAfter has reloaded it.
        TemporaryForm.Freeze(true);
        (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
        (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
      }
      catch (Exception ex)
      {
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
        SetBubbleEvent(false, ex.Message);
      }
    }
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
        (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

        // After the update and reload, the user data source "Load" is set to "3". If looking up
        // the item throws, the catch adds it as a short number of length 5 and sets the same
        // value.
        var ds = TemporaryForm.DataSources;
        var uds = ds.UserDataSources;
        try
        {
          var userDataSource = uds.Item("Load");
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
          var ud = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
          try
          {
            ud.ValueEx = "3";
          }
          finally
          {
            Memory.ReleaseComObject(ud);
          }
        }
        finally
        {
          // Releases the collection wrappers on both the lookup path and the add path.
          Memory.ReleaseComObject(uds);
          Memory.ReleaseComObject(ds);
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
    #endregion
    #region Delete
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReadingDocument);
      // Records whether the delete was stopped. Only in that case is the form released here;
      // otherwise the stored form is kept for OnFormDataDeleteAfter.
      bool cancelled = false;
      try
      {
        TemporaryForm.Freeze(true);
        (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
        // A refusal from CanDelete cancels the delete and shows the document's own
        // ErrorDescription.
        if (!(TemporaryUdo as IUDOBean).CanDelete())
        {
          cancelled = true;
          SetBubbleEvent(false, (TemporaryUdo as IUDOBean).ErrorDescription);
        }
      }
      catch (Exception ex)
      {
        cancelled = true;
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        // Unlike add and update, the form is unfrozen here in every case, not kept frozen until
        // the "after" handler.
        TemporaryForm.Freeze(false);
        if (cancelled)
          Memory.ReleaseComObject(TemporaryForm);
      }
    }
    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        // The form was already unfrozen in OnFormDataDeleteBefore. This still releases the stored
        // form, whatever the delete outcome.
        TemporaryForm.Freeze(false);
        Memory.ReleaseComObject(TemporaryForm);
      }
    }
    #endregion
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      IMeterReading mr = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReadingDocument);
      Form form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        (mr as UIUDOBean).LoadFromForm(form);
        (mr as UIUDOBean).LoadToFormAfterLoad(form);
        global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form,mr);
        // After loading, any mode other than view is switched to OK mode.
        if(form.Mode != BoFormMode.fm_VIEW_MODE)
          form.Mode = BoFormMode.fm_OK_MODE;
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

      }
      finally
      {
        form.Freeze(false);
        // The form comes from the event argument and is released here whether or not loading
        // succeeded.
        Memory.ReleaseComObject(form);
      }
    }
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Limits handling to the meter reading form type, the same value given to the EnableEvent
      // attribute.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
    }
  }
}
