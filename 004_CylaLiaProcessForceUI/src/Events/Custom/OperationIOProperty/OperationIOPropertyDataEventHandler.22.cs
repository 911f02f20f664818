/*
 * Handles the data events of forms whose type is "DORBEFEN_OIOP_CODE", the one form type
 * HandleEvent accepts. Before an add, update or delete, each handler builds a new operation in/out
 * property document through the factory and fills it from the form. The document's answer then
 * decides, through SetBubbleEvent, whether the event goes on. After a load, the document is
 * written back to the form, and the editability of the operation code box is set by whether the
 * record can be deleted. No state is kept between events, because each handler creates its own
 * document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
  /// <summary>
  /// Uses the same form type string that HandleEvent compares against.
  /// </summary>
  [EnableEvent("DORBEFEN_OIOP_CODE")]
  class OperationIOPropertyDataEventHandler : ApplicationDataEvent
  {
    public OperationIOPropertyDataEventHandler ()
      : base ()
    {
    }

    public override void OnFormDataAddBefore (ref PBusinessObjectInfo businessObjectInfo)
    {
      Form applicationForm;

      IOperationInOutProperty oioProperty;

      applicationForm = businessObjectInfo.CurrentForm;

      // The document is created with an empty key and gets its values from the form, not from a
      // stored record.
      oioProperty = UdoFactoryClass.CreateDocument (string.Empty, ObjectTypes.atOperationInOutProperties) as IOperationInOutProperty;

      (oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm (applicationForm);

      try
      {
        // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false stops the add.
        SetBubbleEvent ((oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd (applicationForm));
      }
      catch (System.Exception ex)
      {
        // An exception shows a status bar error and cancels the add.
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText (string.Format ("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage ("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        SetBubbleEvent (false);
      }
    }

    public override void OnFormDataAddAfter (ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore (ref PBusinessObjectInfo businessObjectInfo)
    {
      Form applicationForm;

      IOperationInOutProperty oioProperty;

      applicationForm = businessObjectInfo.CurrentForm;

      oioProperty = UdoFactoryClass.CreateDocument (string.Empty, ObjectTypes.atOperationInOutProperties) as IOperationInOutProperty;

      (oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm (applicationForm);

      try
      {
        // Works like the add path, but a failure here shows the translated update error message.
        SetBubbleEvent ((oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate (applicationForm));
      }
      catch (System.Exception ex)
      {
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText (string.Format ("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage ("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        SetBubbleEvent (false);
      }
    }

    public override void OnFormDataUpdateAfter (ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataDeleteBefore (ref PBusinessObjectInfo businessObjectInfo)
    {
      Form applicationForm;

      IOperationInOutProperty oioProperty;

      // Unlike the other handlers, this one takes the active form instead of
      // businessObjectInfo.CurrentForm.
      applicationForm = ConnectionHolder.Application.Forms.ActiveForm;

      oioProperty = UdoFactoryClass.CreateDocument (string.Empty, ObjectTypes.atOperationInOutProperties);

      try
      {
        // Freezing covers the loading and the delete check, and the finally block unfreezes the
        // form even when an exception is thrown.
        applicationForm.Freeze (true);

        (oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm (applicationForm);

        if (!oioProperty.CanDelete ())
        {
          // Cancels the delete and passes on the document's own error text.
          SetBubbleEvent (false, oioProperty.ErrorDescription);
        }
      }
      catch (System.Exception ex)
      {
        SetBubbleEvent (false, ex.Message);
      }
      finally
      {
        applicationForm.Freeze (false);
      }
    }

    public override void OnFormDataLoadAfter (ref PBusinessObjectInfo businessObjectInfo)
    {
      Form applicationForm;

      IOperationInOutProperty oioProperty;

      applicationForm = businessObjectInfo.CurrentForm;

      oioProperty = UdoFactoryClass.CreateDocument (string.Empty, ObjectTypes.atOperationInOutProperties) as IOperationInOutProperty;

      (oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm (applicationForm);

      (oioProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm (applicationForm);

      // A form in view mode is left unchanged. Any other mode is reset to OK mode, because the
      // data has just been loaded.
      if (applicationForm.Mode != BoFormMode.fm_VIEW_MODE)
      {
        applicationForm.Mode = BoFormMode.fm_OK_MODE;

        // A record that cannot be deleted gets a non-editable operation code box for the
        // auto-managed mode flag 1. Otherwise the box is made editable again.
        if (!oioProperty.CanDelete ())
        {
          applicationForm.Items.Item ("oprCodBox").SetAutoManagedAttribute (BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
        }
        else
        {
          applicationForm.Items.Item ("oprCodBox").SetAutoManagedAttribute (BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
        }
      }
    }

    public override bool HandleEvent (ref PBusinessObjectInfo businessObjectInfo)
    {
      // Returns false for every other form type, so these handlers are not used for those forms.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
    }
  }
}
