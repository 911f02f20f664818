/*
 * Handles data events for forms of type "DORBEFEN_Defect". Before an add, update or delete, it
 * builds a defect document from the form's current contents and asks it to validate; a false
 * result or an exception cancels the operation through SetBubbleEvent(false, message). After an
 * add, and before an allowed delete, it clears four user data sources on the form. An update spans
 * two events: the before handler stores the form and document in instance fields, and the after
 * handler writes that document back and releases the form. After a load, the document is pushed
 * back into the form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.Exceptions;
  using CylaLia.Core.Translations;
  using CylaLia.Core.UI.Tools;
  using CylaLia.ProcessForce.API;
  using CylaLia.ProcessForce.API.Core;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
  using SAPbouiCOM;
  using System;
  using System.Runtime.CompilerServices;
  using CylaLia.Core.DI.Tools;
  using PostSharp.Patterns.Diagnostics;

  [EnableEvent("DORBEFEN_Defect")]
  internal partial class DefectDataEventHandler : ApplicationDataEvent
  {
    public DefectDataEventHandler() : base()
    {
    }

    /// <summary>
    /// Runs before the add is committed; cancelling here stops the add.
    /// </summary>
    [Log()]
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = null;

      try
      {
        form = businessObjectInfo.CurrentForm;
        try
        {
          // Freezing stops the form redrawing while it is read and rewritten; the finally block
          // below always unfreezes it.
          form.Freeze(true);

          // A new defect document is created and then filled from the form's fields, so validation
          // sees exactly what the user entered.
          IDefect tmpUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Defect);


          (tmpUdo as UIUDOBean).LoadFromForm(form, true);

          // A false result from LoadToFormBeforeAdd cancels the add, and the document's
          // ErrorDescription is shown inside the translated add-error message.
          if ((tmpUdo as UIUDOBean).LoadToFormBeforeAdd(form) != true)
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tmpUdo.ErrorDescription));
        }
        catch (Exception ex)
        {
          // An exception also cancels the add rather than letting it proceed, and it is logged
          // through ExceptionHandler.
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          // This runs on success and on failure alike, so the form is never left frozen and its
          // COM reference is released.
          form.Freeze(false);
          Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        // Only failures outside the inner try reach here, such as reading CurrentForm, and they
        // propagate unchanged to the caller.
        throw;
      }
    }

    [Log()]
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = null;

      try
      {
        form = businessObjectInfo.CurrentForm;
        DataSource ds = form.DataSources;
        UserDataSources userDataSources = ds.UserDataSources;
        // The four user data sources are looked up by their form IDs so they can be cleared once
        // the record has been saved.
        UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
        UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
        UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
        UserDataSource DfUseDs = userDataSources.Item("DfUseDs");
        try
        {
          form.Freeze(true);

          // Blanking them after a successful add leaves these unbound fields empty for the next
          // entry.
          DfGrCodDs.ValueEx = "";
          DfGrNamDs.ValueEx = "";
          DfGrRmkDs.ValueEx = "";
          DfUseDs.ValueEx = "";
        }
        finally
        {
          form.Freeze(false);
          // COM references are released in reverse order of acquisition, from the data sources
          // back to the form.
          Memory.ReleaseComObject(DfUseDs);
          Memory.ReleaseComObject(DfGrRmkDs);
          Memory.ReleaseComObject(DfGrNamDs);
          Memory.ReleaseComObject(DfGrCodDs);
          Memory.ReleaseComObject(userDataSources);
          Memory.ReleaseComObject(ds);
          Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    [Log()]
    public override  void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // A form kept from an earlier update is released before the field is overwritten.
        if (tempForm != null)
          Memory.ReleaseComObject(tempForm);
        tempForm = businessObjectInfo.CurrentForm;
         // The document is kept in a field, not a local, because OnFormDataUpdateAfter reloads the
         // form from it.
         tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Defect);
        (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

        // On a failed check the update is cancelled, and the stored form is released and cleared.
        if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) != true)
        {
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
          Memory.ReleaseComObject(tempForm);
          tempForm = null;
        }
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
        ExceptionHandler.RegisterError(ex.Message, true, ex);
        Memory.ReleaseComObject(tempForm);
        tempForm = null;
      }
    }

    [Log()]
    public override  void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (tempUdo as UIUDOBean).LoadToForm(tempForm);
        tempForm.Freeze(false); 
      }
      catch (Exception ex)
      {
        tempForm.Freeze(false);
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        // The stored form is always released and the field is nulled, so the next update starts
        // from a fresh state.
        Memory.ReleaseComObject(tempForm);
        tempForm = null;
      }
    }

    [Log()]
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = null;

      try
      {
        form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);

          IDefect tmpUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Defect);
          (tmpUdo as UIUDOBean).LoadFromForm(form, true);


          // When CanDelete is false, the delete is cancelled with a translated message that takes
          // no arguments.
          if (tmpUdo.CanDelete() != true)
          {
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
          }
          else
          {
            // The four data sources are cleared only when the delete is allowed to proceed.
            DataSource ds = form.DataSources;
            UserDataSources userDataSources = ds.UserDataSources;
            UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
            UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
            UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
            UserDataSource DfUseDs = userDataSources.Item("DfUseDs");
            try
            {

              DfGrCodDs.ValueEx = "";
              DfGrNamDs.ValueEx = "";
              DfGrRmkDs.ValueEx = "";
              DfUseDs.ValueEx = "";
            }
            finally
            {
              Memory.ReleaseComObject(DfUseDs);
              Memory.ReleaseComObject(DfGrRmkDs);
              Memory.ReleaseComObject(DfGrNamDs);
              Memory.ReleaseComObject(DfGrCodDs);
              Memory.ReleaseComObject(userDataSources);
              Memory.ReleaseComObject(ds);
            }
          }
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    [Log()]
    public override  void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = null;

      try
      {
        form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);

          IDefect tmpUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Defect);
          (tmpUdo as UIUDOBean).LoadFromForm(form, true);


          (tmpUdo as UIUDOBean).LoadToFormAfterLoad(form);

          // A freshly loaded record is marked unchanged (OK mode), unless the form is in view
          // mode, which is left as it is.
          if (form.Mode != BoFormMode.fm_VIEW_MODE)
          {
            form.Mode = BoFormMode.fm_OK_MODE;
          }
        }
        catch (Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    [Log()]
    public override  bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Only events whose form type matches the ID in EnableEvent are claimed; all other forms
        // return false.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
