/*
 * Handles the add, update, delete and load data events of forms whose FormTypeEx is
 * "DORBEFEN_OIOP_CODE". Each handler builds a new operation in/out property document through the
 * factory and reads the current form into it. The before-events then let that document decide
 * whether the event goes ahead. The load-after handler writes the document back to the form and
 * sets the form's mode and field state.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
  /// <summary>
  /// This is the same form type code that HandleEvent compares against.
  /// </summary>
  [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIOP_CODE")]
  internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
  {
    public OperationIOPropertyDataEventHandler() { }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var formUIDAfter = businessObjectInfo.CurrentForm;
        // A new document object is made on every event, so nothing carries over between calls or
        // between forms.
        IOperationInOutProperty editor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
        (editor as UIUDOBean).LoadFromForm(formUIDAfter);
        // Whatever the bean returns decides whether the add goes ahead. If it throws, the error
        // goes to the status bar and the add is cancelled.
        try { SetBubbleEvent((editor as UIUDOBean).LoadToFormBeforeAdd(formUIDAfter)); }
        catch (Exception exc)
        {
          ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
          SetBubbleEvent(false);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    /// <summary>
    /// Works like OnFormDataAddBefore, but calls the bean's update check and reports with the
    /// update error message.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var formUIDAfter = businessObjectInfo.CurrentForm;
        IOperationInOutProperty editor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
        (editor as UIUDOBean).LoadFromForm(formUIDAfter);
        // Whatever the bean returns decides whether the update goes ahead. If it throws, the error
        // goes to the status bar and the update is cancelled.
        try { SetBubbleEvent((editor as UIUDOBean).LoadToFormBeforeUpdate(formUIDAfter)); }
        catch (Exception exc)
        {
          ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
          SetBubbleEvent(false);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The delete handler takes the form from the application's active form, not from
        // businessObjectInfo.CurrentForm as the other handlers do.
        var formUIDAfter = ConnectionHolder.Application.Forms.ActiveForm;
        IOperationInOutProperty editor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty);
        try
        {
          // The form stays frozen while its data is read, and the finally block unfreezes it even
          // when loading or CanDelete throws.
          formUIDAfter.Freeze(true);
          (editor as UIUDOBean).LoadFromForm(formUIDAfter);
          // If the document refuses deletion, the event is cancelled and its ErrorDescription is
          // passed on as the message. An exception also cancels, with the exception's message.
          if (!((IUDOBean)editor).CanDelete())
          {
            SetBubbleEvent(false, ((IUDOBean)editor).ErrorDescription);
          }
        }
        catch (Exception exc) { SetBubbleEvent(false, exc.Message); }
        finally
        {
          formUIDAfter.Freeze(false);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var formUIDAfter = businessObjectInfo.CurrentForm;
        IOperationInOutProperty editor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
        (editor as UIUDOBean).LoadFromForm(formUIDAfter);
        (editor as UIUDOBean).LoadToForm(formUIDAfter);
        // A form in view mode keeps its mode and field settings. Any other mode is set back to OK
        // after the reload.
        if (formUIDAfter.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
        {
          formUIDAfter.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
          // oprCodBox is locked when the loaded record cannot be deleted and unlocked when it can.
          if (((IUDOBean)editor).CanDelete() == false)
          {
            formUIDAfter.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
          }
          else
          {
            formUIDAfter.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The string comparison is ordinal and case-sensitive, so only this exact FormTypeEx sends
        // events to this handler.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
      }
      catch
      {
        throw;
      }
    }
  }
}
