/*
 * Handles data events for the operation input/output property form. Before an add or update, it
 * builds a document from the form and lets that document's result decide whether the action goes
 * ahead. Before a delete, it blocks the action if the document reports it cannot be deleted. After
 * a load, it writes the document back into the form and sets whether the operation code box can be
 * edited. Each handler creates a new document from the factory and fills it from the form, so
 * nothing is carried between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.UserFieldManagement;
using CylaLia.ProcessForce.API.Query;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
  /// <summary>
  /// The attribute carries the same form type string that HandleEvent compares against.
  /// </summary>
  [EnableEvent("DORBEFEN_OIOP_CODE")]
  internal class OperationIOPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
  {

    #region Events


    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var form = businessObjectInfo.CurrentForm;
        // The document is created with an empty first argument and filled from the current form,
        // so the check sees the values the user is about to save.
        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
        (doc as UIUDOBean).LoadFromForm(form);
        try
        {
          // The result of LoadToFormBeforeAdd decides whether the add goes ahead; an exception
          // here shows a status bar error and cancels the add.
          this.SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(form));
        }
        catch (Exception exc)
        {
          // Setting the bubble to false cancels the add. The status bar message joins a translated
          // prefix with the exception text.
          this.SetBubbleEvent(false);
          ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }
      }
      catch (Exception exc)
      {
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
      }
      catch (Exception exc)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
        (doc as UIUDOBean).LoadFromForm(form);
        try
        {
          // As with add, the bool returned by LoadToFormBeforeUpdate controls whether the update
          // goes ahead.
          this.SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeUpdate(form));
        }
        catch (Exception exc)
        {
          this.SetBubbleEvent(false);
          ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }
      }
      catch (Exception exc)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
      }
      catch (Exception exc)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Unlike the other handlers, this one reads the active form rather than
        // businessObjectInfo.CurrentForm.
        var form = ConnectionHolder.Application.Forms.ActiveForm;
        IOperationInOutProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty);
        try
        {
          // The form stays frozen while the document reads from it. The finally block unfreezes it
          // even when LoadFromForm or CanDelete throws.
          form.Freeze(true);
          (doc as UIUDOBean).LoadFromForm(form);
          // A false result cancels the delete and passes the document's ErrorDescription as the
          // message.
          if (!doc.CanDelete())
            this.SetBubbleEvent(false, doc.ErrorDescription);
        }
        catch (Exception ex)
        {
          this.SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch (Exception exc)
      {
        throw;
      }
    }


    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
        (doc as UIUDOBean).LoadFromForm(form);
        (doc as UIUDOBean).LoadToForm(form);
        // In view mode, the form mode and field editability are left as they are.
        if (form.Mode != BoFormMode.fm_VIEW_MODE)
        {
          // Switching to OK mode after loading marks the freshly loaded record as unchanged.
          form.Mode = BoFormMode.fm_OK_MODE;
          // A record that cannot be deleted gets a non-editable operation code box for mode value
          // 1. Otherwise the box stays editable.
          if (!doc.CanDelete())
            form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
          else
            form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
        }
      }
      catch (Exception exc)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only data events from forms of type DORBEFEN_OIOP_CODE reach the handlers below; every other
      // form type is ignored.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
    }

    #endregion
  }
}
