/*
 * Handles the data events of the complaint reason form by building a complaint reason document
 * from the form through the factory. Before add, update and delete it checks that document and
 * cancels the event with a translated message if the check fails. Update is split across two
 * events that share the tempUdo and tempForm fields: UpdateBefore fills them and UpdateAfter
 * writes the document back and releases the form, so UpdateAfter relies on UpdateBefore having run
 * first. After add and before delete, two user data sources are cleared, and after a load the form
 * is set to OK mode unless it is in view mode.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
  /// <summary>
  /// The attribute binds the handler to this form type string, and HandleEvent checks the same
  /// string again for each event.
  /// </summary>
  [Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintRsn")]
  class ComplaintReasonDataEventHandler : Core.UI.Events.ApplicationDataEvent
  {
    /// <summary>
    /// Filled in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, so only one update can
    /// be pending on this handler at a time.
    /// </summary>
    IComplaintReason tempUdo;
    Form tempForm;

    public ComplaintReasonDataEventHandler() : base()
    {
    }

    public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          // The form is frozen while the document reads and writes it, and the finally block
          // unfreezes and releases it whether validation passes, fails or throws.
          form.Freeze(true);
          IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
          ((UIUDOBean)udo).LoadFromForm(form, true);
          // If LoadToFormBeforeAdd returns false, calling SetBubbleEvent with false cancels the
          // add and shows the document's ErrorDescription inside the translated add-error message.
          if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
          {
            SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
          }
        }
        catch (Exception ex)
        {
          // An exception also cancels the add rather than propagating, and it is registered with
          // the exception handler.
          SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
          Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Core.DI.Tools.Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        // The bare throw rethrows with the original stack trace kept.
        throw;
      }
    }

    /// <summary>
    /// Once a record has been added, the form is reset for the next entry: the three type combo
    /// boxes are enabled again and the group name and transaction code sources are emptied.
    /// </summary>
    public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        var items = form.Items;
        // These COM objects are fetched before the try block so the finally block can release
        // them. If a lookup throws, the exception goes to the outer rethrow.
        SAPbouiCOM.Item custType = items.Item("CustCbx");
        SAPbouiCOM.Item suppType = items.Item("SuppCbx");
        SAPbouiCOM.Item intType = items.Item("IntCbx");
        var dataSources = form.DataSources;
        var userDataSources = dataSources.UserDataSources;
        SAPbouiCOM.UserDataSource userDataSourceGroupName = userDataSources.Item("CrsGNmDs");
        SAPbouiCOM.UserDataSource userDataSourceTransactionCode = userDataSources.Item("CrsGTCDs");
        try
        {
          form.Freeze(true);
          custType.Enabled = true;
          suppType.Enabled = true;
          intType.Enabled = true;

          userDataSourceGroupName.ValueEx = "";
          userDataSourceTransactionCode.ValueEx = "";
        }
        finally
        {
          form.Freeze(false);
          // Objects are released in the reverse order they were fetched, each child before its
          // parent collection.
          Core.DI.Tools.Memory.ReleaseComObject(userDataSourceTransactionCode);
          Core.DI.Tools.Memory.ReleaseComObject(userDataSourceGroupName);
          Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
          Core.DI.Tools.Memory.ReleaseComObject(dataSources);
          Core.DI.Tools.Memory.ReleaseComObject(intType);
          Core.DI.Tools.Memory.ReleaseComObject(suppType);
          Core.DI.Tools.Memory.ReleaseComObject(custType);
          Core.DI.Tools.Memory.ReleaseComObject(items);
          Core.DI.Tools.Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Stored in fields rather than locals, so the after-update event can reuse the same form
        // and loaded document.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
        if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
        {
          SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
          // The form is released only when validation fails. On success it is kept for
          // OnFormDataUpdateAfter, which releases it in its finally block.
          Core.DI.Tools.Memory.ReleaseComObject(tempForm);
        }
      }
      catch (Exception ex)
      {
        // A thrown exception cancels the update as well and is not rethrown.
        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
        Core.DI.Tools.Memory.ReleaseComObject(tempForm);
        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
    }

    /// <summary>
    /// Writes the document loaded before the update back into the same form held in tempForm.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
        tempForm.Freeze(false);
      }
      catch (Exception ex)
      {
        tempForm.Freeze(false);
        // Errors at this point are shown on the status bar instead of cancelling the event through
        // SetBubbleEvent.
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        Core.DI.Tools.Memory.ReleaseComObject(tempForm);
      }
    }

    public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
          ((UIUDOBean)udo).LoadFromForm(form, true);
          // If the document reports that it cannot be deleted, the delete is cancelled. The return
          // still runs the outer finally, so the form is unfrozen and released.
          if (!udo.CanDelete())
          {
            SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            return;
          }

          var dataSources = form.DataSources;
          var userDataSources = dataSources.UserDataSources;
          SAPbouiCOM.UserDataSource userDataSourceGroupName = userDataSources.Item("CrsGNmDs");
          SAPbouiCOM.UserDataSource userDataSourceTransactionCode = userDataSources.Item("CrsGTCDs");
          try
          {
            // Only reached when deletion is allowed, so the two sources are cleared just for
            // records that will be deleted.
            userDataSourceGroupName.ValueEx = "";
            userDataSourceTransactionCode.ValueEx = "";
          }
          finally
          {
            Core.DI.Tools.Memory.ReleaseComObject(userDataSourceTransactionCode);
            Core.DI.Tools.Memory.ReleaseComObject(userDataSourceGroupName);
            Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
            Core.DI.Tools.Memory.ReleaseComObject(dataSources);
          }
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
          Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Core.DI.Tools.Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
          ((UIUDOBean)udo).LoadFromForm(form, true);
          ((UIUDOBean)udo).LoadToFormAfterLoad(form);
          // Every mode except view mode is forced to OK after the load. For example, a form opened
          // in view mode stays in view mode.
          if (form.Mode != BoFormMode.fm_VIEW_MODE)
          {
            form.Mode = BoFormMode.fm_OK_MODE;
          }
        }
        catch (Exception ex)
        {
          Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
          Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Core.DI.Tools.Memory.ReleaseComObject(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Exact, case-sensitive comparison, so any other form type makes the handler ignore the
        // event.
        bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        return result;
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
