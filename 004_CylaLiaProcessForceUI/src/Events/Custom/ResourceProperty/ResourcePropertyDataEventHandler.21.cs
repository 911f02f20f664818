/*
 * Handles add, update, delete and load events for DORBEFEN_ResourceProp forms by creating a
 * resource property document from the factory and copying values between it and the form. Before
 * add and update, the document's form check decides whether the event bubbles, and exceptions are
 * shown as translated status-bar errors. OnFormDataUpdateBefore stores its document in
 * resourcePropUdo, and OnFormDataUpdateAfter reuses that object, so the two must run in that
 * order. Deletion is cancelled when CanDelete fails, and after a load the code field is editable
 * only when deletion is allowed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Localization;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UOMGroup;
using CylaLia.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
  [EnableEvent("DORBEFEN_ResourceProp")]
  internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
  {
    public ResourcePropertyDataEventHandler()
      : base()
    { }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = businessObjectInfo.CurrentForm;

      // The document is created with an empty string and the resource property type, then filled
      // from the form's current values.
      IResourceProperty resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
      (resProp as UIUDOBean).LoadFromForm(form);
      try
      {
        // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false cancels the add;
        // if it throws, the flag is not set here and only the error text is shown.
        this.SetBubbleEvent((resProp as UIUDOBean).LoadToFormBeforeAdd(form));
      }
      catch (Exception ex)
      {
        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = businessObjectInfo.CurrentForm;
      // Kept in the member rather than a local so that OnFormDataUpdateAfter can call AfterUpdate
      // and LoadToForm on this same object.
      resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;

      (resourcePropUdo as UIUDOBean).LoadFromForm(form);
      try
      {
        this.SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
      }
      catch (Exception ex)
      {
        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Uses the application's active form, not businessObjectInfo.CurrentForm as the other
      // handlers do.
      Form form = ConnectionHolder.Application.Forms.ActiveForm;

      (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
      (resourcePropUdo as UIUDOBean).LoadToForm(form);

      // Sets the user data source "Load" to "1"; if reading it throws, the source is added as a
      // short number of size 5 and then set.
      try
      {
        form.DataSources.UserDataSources.Item("Load").Value = "1";
      }
      catch
      {
        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
        form.DataSources.UserDataSources.Item("Load").Value = "1";
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {

      Form form = ConnectionHolder.Application.Forms.ActiveForm;
      IResourceProperty resPropUdo;
      resPropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty);
      try
      {
        // The form is frozen while values are read, and the finally block unfreezes it even when
        // loading or CanDelete throws.
        form.Freeze(true);
        (resPropUdo as UIUDOBean).LoadFromForm(form);

        // A false CanDelete cancels the delete and passes the document's ErrorDescription as the
        // message.
        if (!resPropUdo.CanDelete())
          this.SetBubbleEvent(false, resPropUdo.ErrorDescription);
      }
      catch (Exception error)
      {
        // Any exception also cancels the delete, using the exception text.
        this.SetBubbleEvent(false, error.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = businessObjectInfo.CurrentForm;
      IResourceProperty resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
      (resProp as UIUDOBean).LoadFromForm(form);
      (resProp as UIUDOBean).LoadToForm(form);
      // In view mode, neither the mode nor the code field's editability is changed.
      if (form.Mode != BoFormMode.fm_VIEW_MODE)
      {
        form.Mode = BoFormMode.fm_OK_MODE;
        // rscCodBox is made editable only when the property can still be deleted.
        if (!resProp.CanDelete())
          form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);        
        else
          form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
      }
    }
    private bool ResourcePropertyUsedInResource(String resourcePropertyCode)
    {
      // Selects Code from @DORBEFEN_RSC1 where U_PrpCode equals the given code; the recordset is
      // disposed when the using block ends.
      QueryManager qm = new QueryManager();
      qm.SimpleTableName = "@DORBEFEN_RSC1";
      qm.SetSimpleResultFields(new String[] { "Code" });
      qm.SetSimpleWhereFields(new String[] { "U_PrpCode" });
      using (CTRecordset RecSet = qm.ExecuteSimpleParameters("", resourcePropertyCode))
      {
        // One matching row in @DORBEFEN_RSC1 is enough to count the property as used by a resource.
        if (RecSet.RecordCount >= 1)
          return true;

      }
      return false;
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms of type DORBEFEN_ResourceProp are handled by this class.
      bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";

      return result;

    }
  }
}
