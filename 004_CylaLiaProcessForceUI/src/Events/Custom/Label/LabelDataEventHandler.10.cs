/*
 * Validates and synchronizes a label business document whenever a form of type DORBEFEN_Label is
 * added, updated, deleted or loaded. Each handler builds a fresh label document from the factory,
 * fills it from the form, and then either validates it or writes it back to the form. A
 * before-handler that fails shows a status-bar error and calls SetBubbleEvent(false) to stop the
 * action. The update pair shares tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
  internal partial class LabelDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Runs before a new label is saved. The add goes ahead only if LoadToFormBeforeAdd returns
    /// true and nothing throws.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
        try
        {
          // The form stays frozen while the document is built and checked. The finally block
          // unfreezes it on every path, including the early returns.
          currentForm.Freeze(true);
          ILabel iudoBeanForAdd = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptCustomLabel) as ILabel;
          (iudoBeanForAdd as API.Core.UIUDOBean).LoadFromForm(currentForm);

          // A false result cancels the add and shows the document's ErrorDescription as the
          // reason.
          if (!(iudoBeanForAdd as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { iudoBeanForAdd.ErrorDescription });
            SetBubbleEvent(false);
            return;
          }
        }
        catch (Exception ex)
        {
          // An exception also cancels the add, but it shows the exception message instead of
          // ErrorDescription.
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
          SetBubbleEvent(false);
          return;
        }
        finally
        {
          currentForm.Freeze(false);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Runs after a successful add and clears the FileNameDs user data source. A failure here is
    /// only reported, because the add has already been committed.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
        }
        catch (Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Unlike add and delete, this handler does not freeze the form.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Stores the form and document in fields so OnFormDataUpdateAfter can write the same
        // document back after the update. A failure in this method cancels the update.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ptCustomLabel) as global::CylaLia.ProcessForce.API.Documents.Label.ILabel;
        (tempUdo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
        if (!(tempUdo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
        {
          global::CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
          SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
        SetBubbleEvent(false);
      }
    }

    /// <summary>
    /// Depends on the tempUdo and tempForm values set by OnFormDataUpdateBefore for this same
    /// update. Any exception, including one caused by a missing document, is only shown as an
    /// update error.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (tempUdo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
      }

    }


    /// <summary>
    /// Runs before a label is deleted. The delete is cancelled when CanDelete returns false or when
    /// anything throws.
    /// </summary>
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
        try
        {
          currentForm.Freeze(true);
          ILabel iudoBeanForDeletion = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptCustomLabel) as ILabel;
          (iudoBeanForDeletion as API.Core.UIUDOBean).LoadFromForm(currentForm);
          // A refusal does not return early, so FileNameDs is still cleared before the form is
          // unfrozen.
          if (!iudoBeanForDeletion.CanDelete())
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { iudoBeanForDeletion.ErrorDescription });
            SetBubbleEvent(false);
          }
          currentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
        }
        catch (Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
          SetBubbleEvent(false);
          return;
        }
        finally
        {
          currentForm.Freeze(false);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Rebuilds the document from the loaded form and writes it back in one pass. Errors are
    /// reported but nothing is cancelled.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
        try
        {
          currentForm.Freeze(true);
          ILabel iudoBeanForLoad = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptCustomLabel) as ILabel;
          (iudoBeanForLoad as API.Core.UIUDOBean).LoadFromForm(currentForm);
          (iudoBeanForLoad as API.Core.UIUDOBean).LoadToForm(currentForm);
          // After these writes, the form is set to OK mode unless it is in view mode, which is
          // left unchanged.
          if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
            currentForm.Mode = BoFormMode.fm_OK_MODE;

        }
        catch (Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
        }
        finally
        {
          currentForm.Freeze(false);
        }

      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Only forms of type DORBEFEN_Label are routed to this handler; events from every other form type
    /// are ignored.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // C# string equality is exact and case-sensitive, so a form type that differs only in
        // letter case is not handled.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
      }
      catch (Exception ex)
      {
        throw;
      }
    }


  }
}
