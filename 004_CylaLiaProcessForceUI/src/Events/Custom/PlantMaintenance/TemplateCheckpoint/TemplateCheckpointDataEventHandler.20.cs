/*
 * Runs SAP Business One data events for the template checkpoint form, building a new template
 * checkpoint document from the form around each add, update, delete and load. Each Before handler
 * stores the form and document in the inherited TemporaryForm and TemporaryUdo fields, and the
 * matching After handler reads them, so the two calls must pair up on one instance. The form stays
 * frozen while the document reads and writes it. It is then unfrozen and released, either by the
 * Before handler on failure or by the After handler.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
  /// <summary>
  /// This string must match the form type that HandleEvent compares against.
  /// </summary>
  [EnableEvent("DORBEFEN_TempCheck")]
  class TemplateCheckpointDataEventHandler : ApplicationDataEvent
  {
    public TemplateCheckpointDataEventHandler()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      this.TemporaryForm = businessObjectInfo.CurrentForm;
      // LoadFromForm fills this new, empty template checkpoint document with the form's current
      // values.
      this.TemporaryUdo = (ITemplateCheckpoint) UdoFactoryClass.CreateDocument("", ObjectTypes.ctTemplatesCheckpoint);
      try
      {
        this.TemporaryForm.Freeze(true);
        (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
        (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);
        TemplateCheckpointForm.SetControls(this.TemporaryForm, (ITemplateCheckpoint) this.TemporaryUdo, false);
      }
      catch (Exception ex)
      {
        // On failure the form is unfrozen and released here. The bubble flag is cleared with the
        // exception message, which stops the add in SAP Business One.
        this.TemporaryForm.Freeze(false);
        Memory.ReleaseComObject((object) this.TemporaryForm);
        this.SetBubbleEvent(false, ex.Message);
      }
    }

    /// <summary>
    /// Passes the add's outcome to the document stored by OnFormDataAddBefore. An error is shown to
    /// the user rather than thrown.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        // The form was frozen in the matching Before handler and, when the add goes ahead, is
        // released here, so the freeze spans the whole add round trip.
        this.TemporaryForm.Freeze(false);
        Memory.ReleaseComObject((object) this.TemporaryForm);
      }
    }

    /// <summary>
    /// Works like OnFormDataAddBefore, but calls LoadToFormBeforeUpdate and skips SetControls.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      this.TemporaryForm = businessObjectInfo.CurrentForm;
      this.TemporaryUdo = (ITemplateCheckpoint) UdoFactoryClass.CreateDocument("", ObjectTypes.ctTemplatesCheckpoint);
      try
      {
        this.TemporaryForm.Freeze(true);
        (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
        (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
      }
      catch (Exception ex)
      {
        this.TemporaryForm.Freeze(false);
        Memory.ReleaseComObject((object) this.TemporaryForm);
        this.SetBubbleEvent(false, ex.Message);
      }
    }

    /// <summary>
    /// Once the document has the update result, its values are written back to the form and the
    /// Load user data source is set to 1.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
        (this.TemporaryUdo as UIUDOBean).LoadToForm(this.TemporaryForm);
        var dataSources = this.TemporaryForm.DataSources;
        var userDataSources = dataSources.UserDataSources;
        try
        {
            // If fetching Load throws, the catch below adds it as a short number of size 5. Either
            // path leaves Load at 1.
            var userDataSource = userDataSources.Item("Load");
            try
            {
                userDataSource.ValueEx = "1";
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
            }
        }
        catch
        {
            var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            try
            {
              userDataSource.ValueEx = "1";
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
            }
        }
        finally
        {
            // Both collection wrappers are released whether or not Load already existed.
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
        this.TemporaryForm.Freeze(false);
        Memory.ReleaseComObject((object) this.TemporaryForm);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      this.TemporaryForm = businessObjectInfo.CurrentForm;
      this.TemporaryUdo = (ITemplateCheckpoint) UdoFactoryClass.CreateDocument("", ObjectTypes.ctTemplatesCheckpoint);
      bool cancelled = false;
      try
      {
        this.TemporaryForm.Freeze(true);
        (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm);
        // If deletion is allowed, the method returns with cancelled still false. The finally block
        // then unfreezes the form but leaves it for OnFormDataDeleteAfter to release.
        if (this.TemporaryUdo.CanDelete())
          return;
        cancelled = true;
        // The translated message gets the document's Code as its only format argument.
        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", new object[] {this.TemporaryUdo.Code}));
      }
      catch (Exception ex)
      {
        cancelled = true;
        this.SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        this.TemporaryForm.Freeze(false);
        // Only a refused or failed delete releases the form here.
        if (cancelled)
          Memory.ReleaseComObject((object) this.TemporaryForm);
      }
    }

    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        this.TemporaryForm.Freeze(false);
        Memory.ReleaseComObject((object) this.TemporaryForm);
      }
    }

    /// <summary>
    /// Uses a local form and document instead of the shared fields, and finally always unfreezes
    /// and releases the form.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      ITemplateCheckpoint templateCheckpoint = (ITemplateCheckpoint) UdoFactoryClass.CreateDocument("", ObjectTypes.ctTemplatesCheckpoint);
      try
      {
        currentForm.Freeze(true);
        (templateCheckpoint as UIUDOBean).LoadFromForm(currentForm);
        (templateCheckpoint as UIUDOBean).LoadToFormAfterLoad(currentForm);
        // Any mode other than view becomes OK, so a freshly loaded record shows as unchanged.
        if(currentForm.Mode != BoFormMode.fm_VIEW_MODE)
        {
          currentForm.Mode = BoFormMode.fm_OK_MODE;
        }
        TemplateCheckpointForm.SetControls(currentForm, templateCheckpoint, false);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        currentForm.Freeze(false);
        Memory.ReleaseComObject((object) currentForm);
      }
    }

    /// <summary>
    /// The comparison is exact and case-sensitive.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
    }
  }
}
