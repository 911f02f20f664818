/*
 * Checks and syncs test protocol group data when the form adds, updates, deletes or loads a
 * record. Each handler asks the factory for a new document, fills it from the form, and either
 * lets the event go on or cancels it with SetBubbleEvent(false, ...) and a translated message.
 * Update is split in two: the before handler keeps the form and document in tempForm and tempUdo,
 * and the after handler writes that same document back to the form, so the two must run in that
 * order on one instance. HandleEvent limits all of this to forms whose FormTypeEx matches.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using SAPbouiCOM;
using UdoFactoryClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
  [EnableEvent("DORBEFEN_TestPrclGrp")]
  internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
  {
    public TestProtocolGroupDataEventHandler()
    {
    }

    /// <summary>
    /// A false result from LoadToFormBeforeAdd cancels the add and shows the document's
    /// ErrorDescription. A thrown exception also cancels it, and the error is registered.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        // Freezing stops the form from redrawing while values are copied. The finally block
        // unfreezes it after an early return or an exception too.
        currentForm.Freeze(true);
        ITestProtocolGroup iTestProtocolGroup = (ITestProtocolGroup)UdoFactoryClass.CreateDocument("DORBEFEN_TestPrclGrp", ObjectTypes.otTestProtocolGroup);
        (iTestProtocolGroup as UIUDOBean).LoadFromForm(currentForm, true);
        // Returning here leaves the bubble event unchanged, so the add goes on.
        if ((iTestProtocolGroup as UIUDOBean).LoadToFormBeforeAdd(currentForm))
          return;
        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object)iTestProtocolGroup.ErrorDescription));
      }
      catch (System.Exception ex)
      {
        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object)ex.Message));
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    /// <summary>
    /// Keeps the form and document in fields because OnFormDataUpdateAfter reads them instead of
    /// building its own.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        this.tempForm = businessObjectInfo.CurrentForm;
        this.tempUdo = (ITestProtocolGroup) UdoFactoryClass.CreateDocument("DORBEFEN_TestPrclGrp", ObjectTypes.otTestProtocolGroup);
        (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
        if ((this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
          return;
        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) this.tempUdo.ErrorDescription));
      }
      catch (System.Exception ex)
      {
        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) ex.Message));
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
    }

    /// <summary>
    /// Writes the document prepared by the before-update handler back into the same form.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
        // Unfreezing is repeated in the catch block because this method has no finally.
        this.tempForm.Freeze(false);
      }
      catch (System.Exception ex)
      {
        this.tempForm.Freeze(false);
        // This handler does not cancel the event; it reports errors on the status bar.
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object) ex.Message);
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        ITestProtocolGroup iTestProtocolGroup = (ITestProtocolGroup)UdoFactoryClass.CreateDocument("DORBEFEN_TestPrclGrp", ObjectTypes.otTestProtocolGroup);
        (iTestProtocolGroup as UIUDOBean).LoadFromForm(currentForm, true);
        // A false result from CanDelete cancels the delete with a fixed message and no error
        // description.
        if (iTestProtocolGroup.CanDelete())
          return;
        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
      }
      catch (System.Exception ex)
      {
        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", (object) ex.Message));
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        ITestProtocolGroup iTestProtocolGroup = (ITestProtocolGroup)UdoFactoryClass.CreateDocument("DORBEFEN_TestPrclGrp", ObjectTypes.otTestProtocolGroup);
        (iTestProtocolGroup as UIUDOBean).LoadFromForm(currentForm, true);
        (iTestProtocolGroup as UIUDOBean).LoadToFormAfterLoad(currentForm);
        // After a load, any mode other than view mode is set to OK mode.
        if (currentForm.Mode == BoFormMode.fm_VIEW_MODE)
          return;
        currentForm.Mode = BoFormMode.fm_OK_MODE;
      }
      catch (System.Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", (object) ex.Message);
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        currentForm.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Returns true only for the test protocol group form type, so other forms never reach these
      // handlers.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
    }
  }
}
