/*
 * Handles SAP Business One data events for the "PreferredVendorsForm" form by routing each update,
 * delete and load through a preferred-vendors document object built from the form's contents.
 * Before an update, it checks that the parent form named in the "ParentForm" user data source is
 * still open, then lets the object validate. After a successful update, it writes the object back
 * to the form, returns the form to OK mode and copies the object's default vendor code onto the
 * parent form. The tempUdo field carries the object created in the before-update handler into the
 * after-update handler. Each COM object obtained here is released through Memory.ReleaseComObject.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
  [EnableEvent("PreferredVendorsForm")]
  [LogExtreme]
  public partial class PreferredVendorsDataEventHandler : ApplicationDataEvent
  {
    public PreferredVendorsDataEventHandler()
    {
    }

    #region Events

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Stored in the field rather than a local so that OnFormDataUpdateAfter can reuse this same
      // object through LoadToForm.
      tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PreferredVendors) as IPreferredVendors;

      SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
      try
      {
        string parentFormID = GetParentFormId(form);
        // An empty value means no parent form was recorded, so the update is cancelled. The
        // finally block still runs on this return.
        if (string.IsNullOrEmpty(parentFormID))
        {
          StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
          this.SetBubbleEvent(false);
          return;
        }
        try
        {
          // Forms.Item throws when no open form has this id. The returned form is only a probe and
          // is released at once.
          Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormID));
        }
        catch
        {
          StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
          this.SetBubbleEvent(false);
          return;
        }

        // Freezing keeps the form from repainting while the object reads it and writes back to it.
        form.Freeze(true);

        (tempUdo as UIUDOBean).LoadFromForm(form, true);
        // A false result cancels the update and shows the object's own error description.
        if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
        {
          SetBubbleEvent(false, tempUdo.ErrorDescription);
        }
      }
      catch (Exception e)
      {
        // Any exception also cancels the update, so a half-validated form is never saved.
        SetBubbleEvent(false, e.Message);
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
      }
      finally
      {
        form.Freeze(false);
        Memory.ReleaseComObject(form);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

      try
      {
        try
        {
          form.Freeze(true);
          // Form contents are written back and the mode is reset only when the update succeeded.
          if (businessObjectInfo.ActionSuccess)
          {
            (tempUdo as UIUDOBean).LoadToForm(form);
            try
            {
              SAPbouiCOM.DataSource dataSource = form.DataSources;
              SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
              // Item throws if the form has no "Load" source. The empty catch below lets the mode
              // change still happen.
              SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
              try
              {
                // Stores the enum's numeric value as text, for example "3" for a member whose
                // value is 3.
                userDataSource.ValueEx = ((int)UserDataSourceValue.LoadAfterUpdate).ToString();
              }
              finally
              {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
              }
            }
            catch
            {};
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
          }
        }
        catch (Exception ex)
        {
          ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
        }

        try
        {
          // This is a fresh local object that hides the field. It reads the form as saved, to get
          // the current default vendor code.
          IPreferredVendors tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PreferredVendors) as IPreferredVendors;
          (tempUdo as UIUDOBean).LoadFromForm(form);

          string parentFormID = GetParentFormId(form);
          if (!string.IsNullOrEmpty(parentFormID))
          {
            SAPbouiCOM.Form parentForm = null;
            try
            {
              parentForm = ConnectionHolder.Application.Forms.Item(parentFormID);
            }
            catch
            { }
            // A parent form that has closed leaves parentForm null. The default vendor is then not
            // copied, and the bubble is not suppressed.
            if (parentForm != null)
            {
              SetDefaultVendor(parentForm, tempUdo.GetDefaultVendorCode());
              Memory.ReleaseComObject(parentForm);

              (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
              // Bubbling is turned off only after the parent form has been updated.
              this.SetBubbleEvent(false);
            }
          }
        }
        catch (Exception e)
        {
          ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
        }
      }
      finally
      {
        Memory.ReleaseComObject(form);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PreferredVendors) as IPreferredVendors;

      SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);

        (tempUdo as UIUDOBean).LoadFromForm(form);
        // The delete is cancelled with the object's error description when CanDelete refuses.
        if (!tempUdo.CanDelete())
        {
          SetBubbleEvent(false, tempUdo.ErrorDescription);
        }
      }
      catch (Exception e)
      {
        SetBubbleEvent(false, e.Message);
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
      }
      finally
      {
        form.Freeze(false);
        Memory.ReleaseComObject(form);
      }
    }

    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo) { }

    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) { }

    /// <summary>
    /// The freshly loaded form contents pass through the object, which can then adjust the form via
    /// LoadToFormAfterLoad.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);

        IPreferredVendors tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PreferredVendors) as IPreferredVendors;
        (tempUdo as UIUDOBean).LoadFromForm(form, true);
        (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        // Runs even after an exception, so a load that leaves the form in update mode does not
        // show it as unsaved.
        if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
        {
          form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }
        form.Freeze(false);
        Memory.ReleaseComObject(form);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only events whose FormTypeEx matches this form type reach the handlers above.
      return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
    }

    /// <summary>
    /// Returns the parent form id held in the "ParentForm" user data source. The three COM wrappers
    /// are released in reverse order of acquisition.
    /// </summary>
    private string GetParentFormId(SAPbouiCOM.Form form)
    {
      SAPbouiCOM.DataSource dataSource = form.DataSources;
      SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
      SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("ParentForm");
      try
      {
        return userDataSource.ValueEx;
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    /// <summary>
    /// Writes the code into edit text item "16" of the given form. The caller keeps ownership of
    /// the form and releases it.
    /// </summary>
    private void SetDefaultVendor(SAPbouiCOM.Form form, string vendorCode)
    {
      SAPbouiCOM.Items items = form.Items;
      SAPbouiCOM.Item item = items.Item("16");
      SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
      try
      {
        editText.Value = vendorCode;
      }
      finally
      {
        Memory.ReleaseComObject(editText);
        Memory.ReleaseComObject(item);
        Memory.ReleaseComObject(items);
      }
    }
    #endregion
  }
}
