/*
 * Runs the business-object data events for forms of type "DORBEFEN_TempCheck" and keeps them in
 * step with a template checkpoint document made by the UDO factory. Each Before handler for add,
 * update and delete stores the current form and a new document in shared fields, freezes the form
 * and loads its values into the document. A failure there cancels the event through
 * SetBubbleEvent(false, message). The matching After handler reuses those same fields, so each
 * After call depends on the Before call for the same action running first. The load event works
 * only with locals.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using  CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
  [EnableEvent("DORBEFEN_TempCheck")]
  internal class TemplateCheckpointDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Set by each Before handler and read by the matching After handler, together with
    /// TemporaryForm; a later Before call replaces both.
    /// </summary>
    protected ITemplateCheckpoint TemporaryUdo;
    public TemplateCheckpointDataEventHandler() : base() { }

    /// <summary>
    /// On success the form stays frozen and unreleased, because OnFormDataAddAfter unfreezes and
    /// releases it. The document reads the form, writes its pre-add values back, and then the form
    /// controls are set from it.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.uPMTemplateCheckpoint);
      try
      {
        TemporaryForm.Freeze(true);
        TemporaryUdo.LoadFromForm(TemporaryForm, true);
        TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
        TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
      }
      catch (System.Exception ex)
      {
        // On failure the add is cancelled and no After event will unfreeze the form, so it is
        // unfrozen and released here.
        TemporaryForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
        SetBubbleEvent(false, ex.Message);
      }
    }

    /// <summary>
    /// Reports ActionSuccess to the document made in OnFormDataAddBefore. An exception is
    /// registered and shown but not rethrown, and the finally block unfreezes and releases the form
    /// in every case.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
      }
      catch (System.Exception ex)
      {
        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }

      finally
      {
        TemporaryForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
      }
    }

    /// <summary>
    /// Works like the add case, except that control setup is skipped; the form again stays frozen
    /// until OnFormDataUpdateAfter.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.uPMTemplateCheckpoint);
      try
      {
        TemporaryForm.Freeze(true);
        TemporaryUdo.LoadFromForm(TemporaryForm, true);
        TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
      }
      catch (System.Exception ex)
      {
        TemporaryForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
        SetBubbleEvent(false, ex.Message);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
        // Writes the document's values back into the form after the update has been reported.
        TemporaryUdo.LoadToForm(TemporaryForm);
        var dataSource = TemporaryForm.DataSources;
        var userDataSources = dataSource.UserDataSources;
        try
        {
          // Item throws when no user data source named "Load" exists, so the catch creates it as a
          // short number of size 5. In both paths its value ends up as "1" and the item is
          // released.
          try
          {
            SAPbouiCOM.UserDataSource item = userDataSources.Item("Load");
            try
            {
              item.ValueEx = "1";
            }
            finally
            {
              Core.DI.Tools.Memory.ReleaseComObject(item);
            }
          }
          catch
          {
            SAPbouiCOM.UserDataSource item = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            try
            {
              item.ValueEx = "1";
            }
            finally
            {
              Core.DI.Tools.Memory.ReleaseComObject(item);
            }
          }
        }
        finally
        {
          // The collection objects are released whether or not setting "Load" succeeded; errors
          // still reach the outer catch.
          Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
          Core.DI.Tools.Memory.ReleaseComObject(dataSource);
        }
      }
      catch (System.Exception ex)
      {
        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }

      finally
      {
        TemporaryForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      TemporaryForm = businessObjectInfo.CurrentForm;
      TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.uPMTemplateCheckpoint);
      bool cancelled = false;
      try
      {
        TemporaryForm.Freeze(true);
        TemporaryUdo.LoadFromForm(TemporaryForm);
        // A refused delete is cancelled with a translated message that includes the document's
        // Code.
        if (!TemporaryUdo.CanDelete())
        {
          cancelled = true;
          SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
        }
      }
      catch (System.Exception ex)
      {
        cancelled = true;
        SetBubbleEvent(false, ex.Message);
      }

      finally
      {
        // Unlike add and update, delete unfreezes right away. When the delete goes ahead, the form
        // is released in OnFormDataDeleteAfter; when it is cancelled, it is released here.
        TemporaryForm.Freeze(false);
        if (cancelled)
          Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
      }
    }

    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Uses the document from OnFormDataDeleteBefore; the form was already unfrozen there and
        // is released only here.
        TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
      }
      catch (System.Exception ex)
      {
        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }

      finally
      {
        TemporaryForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
      }
    }

    /// <summary>
    /// Uses a local form and document, so the shared fields of a pending Before/After pair are left
    /// untouched.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var sboForm = businessObjectInfo.CurrentForm;
      ITemplateCheckpoint udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.uPMTemplateCheckpoint);
      try
      {
        sboForm.Freeze(true);
        udo.LoadFromForm(sboForm);
        udo.LoadToFormAfterLoad(sboForm);
        // View mode is kept; any other mode is switched to OK mode.
        if (sboForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
          sboForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        TemplateCheckpointForm.SetControls(sboForm, udo, false);
      }
      catch (System.Exception ex)
      {
        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }

      finally
      {
        sboForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(sboForm);
      }
    }
    /// <summary>
    /// Matches the same form type id as the EnableEvent attribute.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
  }
}
