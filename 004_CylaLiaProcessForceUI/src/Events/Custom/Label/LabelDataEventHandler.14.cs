/*
 * Handles SAP Business One data events for the DORBEFEN_Label form. Each handler builds a fresh
 * label document through UdoFactoryClass and fills it from the form with LoadFromForm, so the
 * document can check or rewrite the form. Before add, update and delete, it cancels the action
 * with SetBubbleEvent(false) and shows a status-bar error when the document rejects it or an
 * exception is thrown. An update spans two calls: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the after step
 * depends on the before step having run first. HandleEvent picks out the events by form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
  [EnableEvent("DORBEFEN_Label")]
  internal partial class LabelDataEventHandler : ApplicationDataEvent
  {
    public LabelDataEventHandler()
    {
    }

    /// <summary>
    /// Freezes the form to hold back redraws while the document reads and writes it. The finally
    /// block unfreezes it on every path, including a thrown exception.
    /// </summary>
    public override void OnFormDataAddBefore(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm;
      currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        ILabel documentbyType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_LabelPictureMovementClass) as ILabel;
        ((UIUDOBean) documentbyType).LoadFromForm(currentForm);
        // LoadToFormBeforeAdd returns false when the document refuses the add. Its
        // ErrorDescription is then shown and bubbling is switched off, which stops the add.
        if (!((UIUDOBean) documentbyType).LoadToFormBeforeAdd(currentForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object) ((IUDOBean) documentbyType).ErrorDescription);
          this.SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object) ex.Message);
        this.SetBubbleEvent(false);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Clears the FileNameDs user data source once the add has gone through. A failure here is
        // only reported, and bubbling is left as it is.
        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object) ex.Message);
      }
    }

    public override void OnFormDataUpdateBefore(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // tempForm and tempUdo keep this form and document for OnFormDataUpdateAfter, which calls
        // LoadToForm on them without creating a new document.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_LabelPictureMovementClass) as ILabel;
        ((UIUDOBean) tempUdo).LoadFromForm(tempForm);
        if (!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) ((IUDOBean) tempUdo).ErrorDescription);
          this.SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) ex.Message);
        this.SetBubbleEvent(false);
      }
    }

    public override void OnFormDataUpdateAfter(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean) tempUdo).LoadToForm(tempForm);
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) ex.Message);
      }
    }

    public override void OnFormDataDeleteBefore(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm;
      currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        ILabel documentbyType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_LabelPictureMovementClass) as ILabel;
        ((UIUDOBean) documentbyType).LoadFromForm(currentForm);
        // CanDelete decides whether the delete may go ahead, and a false result cancels it.
        // FileNameDs below is cleared in both cases.
        if (!((IUDOBean) documentbyType).CanDelete())
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object) ((IUDOBean) documentbyType).ErrorDescription);
          this.SetBubbleEvent(false);
        }
        currentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object) ex.Message);
        this.SetBubbleEvent(false);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        ILabel documentbyType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_LabelPictureMovementClass) as ILabel;
        ((UIUDOBean) documentbyType).LoadFromForm(currentForm);
        ((UIUDOBean) documentbyType).LoadToForm(currentForm);
        // A form in view mode keeps its mode, and any other mode is set to OK mode after
        // LoadToForm has written the values back.
        if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
        {
          currentForm.Mode = BoFormMode.fm_OK_MODE;
        }
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", (object) ex.Message);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override bool HandleEvent(
      ref PBusinessObjectInfo businessObjectInfo)
    {
      bool flag;
      // True only for the DORBEFEN_Label form type, the same string as in the EnableEvent
      // attribute on this class.
      flag = businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
      return flag;
    }
  }
}
