/*
 * Handles the form data events (add, update, delete, load) for forms of type "DORBEFEN_CtScheme"
 * by moving values between the UI form and a counter scheme document created through
 * UdoFactoryClass. Each "Before" handler builds a fresh document from the form, runs a check and
 * cancels the event through SetBubbleEvent with a translated message when the check fails. The
 * matching "After" handler reuses the document kept in temporaryUdo, and for update and delete
 * also the form kept in temporaryForm, so it depends on its "Before" handler having run first.
 * Forms are frozen while data is copied and COM references are released through
 * Memory.ReleaseComObject.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
  /// <summary>
  /// The form type named here is checked again in HandleEvent, so the two strings must stay
  /// identical or events will not reach this handler.
  /// </summary>
  [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CtScheme")]
  [ExtremeLogging]
  class CounterSchemeDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
  {
    /// <summary>
    /// A false return from LoadToFormBeforeAdd cancels the add and reports the document's
    /// ErrorDescription. The document stays in temporaryUdo so that OnFormDataAddAfter can finish
    /// the work.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var textForm = businessObjectInfo.CurrentForm;
      try
      {
        // The freeze is always undone by the finally block, both on success and on failure.
        textForm.Freeze(true);
        temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
        (temporaryUdo as UIUDOBean).LoadFromForm(textForm, true);
        if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(textForm))
          SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));

      }
      catch (Exception ex)
      {

        ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
      }
      finally
      {
        textForm.Freeze(false);
// The add path releases the form here in every case, because OnFormDataAddAfter only needs
// temporaryUdo and not the form.
Memory.ReleaseComObject(textForm);
      }

    }

    /// <summary>
    /// ActionSuccess tells the document whether the add was committed. If temporaryUdo was never
    /// set, the cast gives null, and the resulting exception is caught and shown on the status bar.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {

      var textForm = businessObjectInfo.CurrentForm;
      try
      {
        (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterError(ex.Message, true, ex);
        StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
      }
      finally
      {

Memory.ReleaseComObject(textForm);
      }

    }

    /// <summary>
    /// Unlike the add path, the form stays frozen and referenced in temporaryForm when the check
    /// passes, because OnFormDataUpdateAfter reloads it and then unfreezes and releases it. It is
    /// cleaned up here only when the update is cancelled.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        temporaryForm = businessObjectInfo.CurrentForm;
        temporaryForm.Freeze(true);
        temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
        (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
        if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
        {
          temporaryForm.Freeze(false);
          SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
          Memory.ReleaseComObject(temporaryForm);
        }
      }
      catch (Exception ex)
      {
        // The same cleanup as for a failed check runs here, so the update is cancelled with the
        // form already unfrozen and released.
        temporaryForm.Freeze(false);
        ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
        Memory.ReleaseComObject(temporaryForm);
      }
    }

    /// <summary>
    /// The document's state is written back to the form, and then the user data source "Load" is
    /// set to "1".
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
        (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                        // Item throws when "Load" does not exist yet. The outer catch treats any
                        // failure in this block as that case and adds the source.
                        try
                        {
                            var dataSources = temporaryForm.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            SAPbouiCOM.UserDataSource loadSource;
                            try
                            {
                                loadSource = userDataSources.Item("Load");
                            }
                            catch
                            {
                                // These releases happen before the rethrow because the finally
                                // below belongs only to the assignment and would not run.
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                                throw;
                            }
                            try { loadSource.ValueEx = "1"; }
                            finally
                            {
                                Memory.ReleaseComObject(loadSource);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch
                        {
                            // New COM references are taken here because the earlier ones were
                            // already released.
                            var dataSources = temporaryForm.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            try
                            {
                                // The source is created as a short number of size 5 and then given
                                // the same value "1".
                                var loadSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                                try { loadSource.ValueEx = "1"; }
                                finally
                                {
                                    Memory.ReleaseComObject(loadSource);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterError(ex.Message, true, ex);
        StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
      }
      finally
      {
        // This ends the freeze that began in OnFormDataUpdateBefore and releases the form whatever
        // the outcome.
        temporaryForm.Freeze(false);
Memory.ReleaseComObject(temporaryForm);
      }

    }

    /// <summary>
    /// When CanDelete returns false, the delete is cancelled. The form is kept in temporaryForm for
    /// OnFormDataDeleteAfter unless the event was cancelled.
    /// </summary>
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        temporaryForm = businessObjectInfo.CurrentForm;
        temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
        try
        {
          temporaryForm.Freeze(true);
          (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
          if (!temporaryUdo.CanDelete())
            SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
        }
        catch (Exception ex)
        {
          ExceptionHandler.RegisterError(ex.Message, true, ex);
          SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
        }
        finally
        {
          temporaryForm.Freeze(false);
          // A false bubble value means the event was cancelled, either by the CanDelete check or
          // by the catch above. In that case no After call needs the form.
          if (!GetBubbleEvent())
            Memory.ReleaseComObject(temporaryForm);
        }
      }
      catch (Exception ex)
      {
        // This catches failures that happen before the inner try, such as document creation, and
        // cancels the delete.
        ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
      }
    }

    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterError(ex.Message, true, ex);
        StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
      }
      finally
      {
        // The form was already unfrozen in OnFormDataDeleteBefore, so this call only makes sure of
        // it before the release.
        temporaryForm.Freeze(false);
Memory.ReleaseComObject(temporaryForm);
      }
    }

    /// <summary>
    /// A local document is used here instead of temporaryUdo, so a load does not overwrite state
    /// that an add, update or delete is still waiting to finish.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var textForm = businessObjectInfo.CurrentForm;
      try
      {
        ICounterScheme udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
        (udo as UIUDOBean).LoadFromForm(textForm);
        (udo as UIUDOBean).LoadToFormAfterLoad(textForm);
      }
      catch (Exception ex)
      {
        // Load errors are both registered and shown to the user, because there is no event to
        // cancel.
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
Memory.ReleaseComObject(textForm);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms of this type are passed on to the handlers above.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
    }
  }
}
