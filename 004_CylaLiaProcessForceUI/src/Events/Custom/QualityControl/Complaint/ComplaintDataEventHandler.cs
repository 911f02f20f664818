/*
 * Handles SAP Business One form data events for the DORBEFEN_Complaint form, keeping the form and
 * a complaint document object in step. Before add, update and delete, each handler builds a fresh
 * complaint object from the factory and fills it from the form. When the object's checks fail, the
 * handler cancels the operation with a translated message. After an add, and before an allowed
 * delete, it blanks a fixed set of user data sources. OnFormDataUpdateBefore and
 * OnFormDataUpdateAfter share the tempForm and tempUdo fields, so the before handler must run
 * first for the after handler to have an object to write back, and after load SetControls enables
 * or disables items from the complaint's quality test flag, status and type.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
  using Tools = CylaLia.Core.DI.Tools;

  [EnableEvent("DORBEFEN_Complaint")]
  partial class ComplaintDataEventHandler : ApplicationDataEvent
  {
    public ComplaintDataEventHandler() { }

    /// <summary>
    /// Validates a new complaint before SAP Business One adds it: a fresh complaint object is
    /// loaded from the form, and LoadToFormBeforeAdd decides whether the add may go on. A false
    /// result or any exception sets the bubble event to false with a translated add error, carrying
    /// either the object's ErrorDescription or the exception message, and this stops the add.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form tempForm;
      IComplaint tempUdo;
      tempForm = businessObjectInfo.CurrentForm;

      try
      {
        // Freezing stops the form redrawing while data is moved; the finally block unfreezes and
        // releases the form on every path, including a failed factory call.
        tempForm.Freeze(true);
        tempUdo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
        if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
        {
          base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
        }
      }
      catch (Exception ex)
      {
        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
        ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex);
      }
      finally
      {
        tempForm.Freeze(false);
        Tools.Memory.ReleaseComObject(tempForm);
      }
    }

    /// <summary>
    /// Runs after an add and blanks twelve user data sources on the form, so it does not keep
    /// showing the values of the document just added. User data sources are not bound to the
    /// document's tables, so the add itself does not clear them.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form tempForm;
      DataSource dataSource;
      UserDataSources userDataSources;
      UserDataSource bpname;
      UserDataSource bpcntnam;
      UserDataSource itmname;
      UserDataSource orginfo;
      UserDataSource orginfofname;
      UserDataSource orginfolsname;
      UserDataSource orginfofilname;
      UserDataSource owninfo;
      UserDataSource owninfofname;
      UserDataSource owninfolsname;
      UserDataSource owninfofilname;
      UserDataSource docnum;
      tempForm = businessObjectInfo.CurrentForm;
      dataSource = tempForm.DataSources;
      userDataSources = dataSource.UserDataSources;
      // The Item lookups sit outside the try, so a missing data source throws out of the handler
      // before the form is frozen.
      bpname = userDataSources.Item("BpNamDs");
      bpcntnam = userDataSources.Item("BpCNamDs");
      itmname = userDataSources.Item("ItmNamDs");
      orginfo = userDataSources.Item("OrgIdDs");
      orginfofname = userDataSources.Item("OrgFrNDs");
      orginfolsname = userDataSources.Item("OrgLsNDs");
      orginfofilname = userDataSources.Item("OrgFlNDs");
      owninfo = userDataSources.Item("OwnIdDs");
      owninfofname = userDataSources.Item("OwnFrNDs");
      owninfolsname = userDataSources.Item("OwnLsNDs");
      owninfofilname = userDataSources.Item("OwnFlNDs");
      docnum = userDataSources.Item("DocNumDs");
      // Any failure while blanking is swallowed, so the values after the failing one stay as they
      // were.
      try
      {
        tempForm.Freeze(true);
        bpname.ValueEx = "";
        bpcntnam.ValueEx = "";
        itmname.ValueEx = "";
        orginfo.ValueEx = "";
        orginfofname.ValueEx = "";
        orginfolsname.ValueEx = "";
        orginfofilname.ValueEx = "";
        owninfo.ValueEx = "";
        owninfofname.ValueEx = "";
        owninfolsname.ValueEx = "";
        owninfofilname.ValueEx = "";
        docnum.ValueEx = "";
      }
      catch
      {
      }
      finally
      {
        // Objects are released in reverse order of fetching, children before the collections and
        // form they came from.
        tempForm.Freeze(false);
        Tools.Memory.ReleaseComObject(docnum);
        Tools.Memory.ReleaseComObject(owninfofilname);
        Tools.Memory.ReleaseComObject(owninfolsname);
        Tools.Memory.ReleaseComObject(owninfofname);
        Tools.Memory.ReleaseComObject(owninfo);
        Tools.Memory.ReleaseComObject(orginfofilname);
        Tools.Memory.ReleaseComObject(orginfolsname);
        Tools.Memory.ReleaseComObject(orginfofname);
        Tools.Memory.ReleaseComObject(orginfo);
        Tools.Memory.ReleaseComObject(itmname);
        Tools.Memory.ReleaseComObject(bpcntnam);
        Tools.Memory.ReleaseComObject(bpname);
        Tools.Memory.ReleaseComObject(userDataSources);
        Tools.Memory.ReleaseComObject(dataSource);
        Tools.Memory.ReleaseComObject(tempForm);
      }
    }

    /// <summary>
    /// Same check as the add path, but the form and complaint object go into the tempForm and
    /// tempUdo fields rather than locals, because OnFormDataUpdateAfter reads them to write the
    /// saved object back. The form is released here only when the update is refused or fails; on
    /// success it stays held for the after handler.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
        if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
        {
          base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
          Tools.Memory.ReleaseComObject(tempForm);
        }
      }
      catch (Exception ex)
      {
        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
        Tools.Memory.ReleaseComObject(tempForm);
        ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex);
      }
    }

    /// <summary>
    /// Finishes the update in two phases. First it writes tempUdo, prepared by
    /// OnFormDataUpdateBefore, back to the held form and releases that form. Then it takes the
    /// current form afresh and, when the update succeeded, sets OK mode and stores "4" in the Load
    /// user data source before refreshing the auto-managed attribute.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
        tempForm.Freeze(false);
      }
      catch (Exception ex)
      {
        tempForm.Freeze(false);
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex);
      }
      // Released outside the try, so the form held since OnFormDataUpdateBefore is let go whether
      // LoadToForm worked or not.
      Tools.Memory.ReleaseComObject(tempForm);

      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        // On a failed update the form keeps whatever mode it has; only the unfreeze and release
        // below run.
        if (businessObjectInfo.ActionSuccess)
        {
          form.Mode = BoFormMode.fm_OK_MODE;
          bool loadSet = false;
          try
          {
            // Item throws when the form has no Load data source; loadSet tells the catch whether
            // that lookup or the later call failed.
            form.DataSources.UserDataSources.Item("Load").Value = "4";
            loadSet = true;
            CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(businessObjectInfo.CurrentForm, false);
          }
          catch
          {
            // The catch also covers a failure in UpdateAutoManagedAttribute, so when the catch
            // runs, that call is not repeated here, and a "Load" already set is left as it is.
            if (!loadSet)
            {
              // Creates the Load source on the first successful update of a form that lacks it;
              // later updates find it through Item.
              form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
              form.DataSources.UserDataSources.Item("Load").Value = "4";
            }
          }
        }
      }
      finally
      {
        form.Freeze(false);
        Tools.Memory.ReleaseComObject(form);
      }
    }

    /// <summary>
    /// Asks the complaint object whether it can be deleted; a refusal sets the bubble event to
    /// false with a translated message, which stops the delete. When deletion is allowed, the same
    /// twelve user data sources as after an add are blanked before the delete goes on, and an
    /// exception anywhere stops the delete with a translated delete error.
    /// </summary>
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form tempForm;
      IComplaint tempUdo;
      DataSource dataSource;
      UserDataSources userDataSources;
      UserDataSource bpname;
      UserDataSource bpcntnam;
      UserDataSource itmname;
      UserDataSource orginfo;
      UserDataSource orginfofname;
      UserDataSource orginfolsname;
      UserDataSource orginfofilname;
      UserDataSource owninfo;
      UserDataSource owninfofname;
      UserDataSource owninfolsname;
      UserDataSource owninfofilname;
      UserDataSource docnum;
      tempForm = businessObjectInfo.CurrentForm;
      try
      {
        tempForm.Freeze(true);
        tempUdo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
        // CanDelete is reached through IUDOBean while the load uses UIUDOBean; both are casts of
        // the same factory object.
        if (!((IUDOBean)tempUdo).CanDelete())
        {
          base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
        }
        else
        {
          // The data sources are fetched only on the allowed path, so a refused delete touches
          // nothing on the form.
          dataSource = tempForm.DataSources;
          userDataSources = dataSource.UserDataSources;
          bpname = userDataSources.Item("BpNamDs");
          bpcntnam = userDataSources.Item("BpCNamDs");
          itmname = userDataSources.Item("ItmNamDs");
          orginfo = userDataSources.Item("OrgIdDs");
          orginfofname = userDataSources.Item("OrgFrNDs");
          orginfolsname = userDataSources.Item("OrgLsNDs");
          orginfofilname = userDataSources.Item("OrgFlNDs");
          owninfo = userDataSources.Item("OwnIdDs");
          owninfofname = userDataSources.Item("OwnFrNDs");
          owninfolsname = userDataSources.Item("OwnLsNDs");
          owninfofilname = userDataSources.Item("OwnFlNDs");
          docnum = userDataSources.Item("DocNumDs");
          try
          {
            bpname.ValueEx = "";
            bpcntnam.ValueEx = "";
            itmname.ValueEx = "";
            orginfo.ValueEx = "";
            orginfofname.ValueEx = "";
            orginfolsname.ValueEx = "";
            orginfofilname.ValueEx = "";
            owninfo.ValueEx = "";
            owninfofname.ValueEx = "";
            owninfolsname.ValueEx = "";
            owninfofilname.ValueEx = "";
            docnum.ValueEx = "";
          }
          catch
          {
          }
          finally
          {
            // Only the data source objects are released here; the outer finally releases the form
            // after unfreezing it.
            Tools.Memory.ReleaseComObject(docnum);
            Tools.Memory.ReleaseComObject(owninfofilname);
            Tools.Memory.ReleaseComObject(owninfolsname);
            Tools.Memory.ReleaseComObject(owninfofname);
            Tools.Memory.ReleaseComObject(owninfo);
            Tools.Memory.ReleaseComObject(orginfofilname);
            Tools.Memory.ReleaseComObject(orginfolsname);
            Tools.Memory.ReleaseComObject(orginfofname);
            Tools.Memory.ReleaseComObject(orginfo);
            Tools.Memory.ReleaseComObject(itmname);
            Tools.Memory.ReleaseComObject(bpcntnam);
            Tools.Memory.ReleaseComObject(bpname);
            Tools.Memory.ReleaseComObject(userDataSources);
            Tools.Memory.ReleaseComObject(dataSource);
          }
        }
      }
      catch (Exception ex)
      {
        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
        ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex);
      }
      finally
      {
        tempForm.Freeze(false);
        Tools.Memory.ReleaseComObject(tempForm);
      }
    }

    /// <summary>
    /// Syncs a freshly loaded complaint: the object is filled from the form and writes its
    /// after-load values back, then SetControls enables items to match it.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form tempForm;
      IComplaint tempUdo;
      tempForm = businessObjectInfo.CurrentForm;
      // Created before the try, so a factory failure escapes the handler without freezing the form
      // or reaching the catch.
      tempUdo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
      try
      {
        tempForm.Freeze(true);
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
        ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
        // View mode is left alone; any other mode is reset to OK after the load writes its values.
        if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
        {
          tempForm.Mode = BoFormMode.fm_OK_MODE;
        }
        // Passes the FormUID rather than tempForm, so SetControls fetches and releases its own
        // form object.
        SetControls(businessObjectInfo.FormUID, tempUdo);
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
        ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex);
      }
      finally
      {
        tempForm.Freeze(false);
        Tools.Memory.ReleaseComObject(tempForm);
      }
      // Runs after the finally, on the form fetched again from businessObjectInfo, so it still
      // runs when the load block failed; an exception here is not caught by this handler.
      CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(businessObjectInfo.CurrentForm, false);
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only events from the DORBEFEN_Complaint form type are handled.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_Complaint";
    }

    /// <summary>
    /// Enables or disables items from three complaint values. Each group sits in its own try, so an
    /// error in one is recorded and the next group still runs. QcTestTbx is enabled only when
    /// U_QualityTest is exactly "Y"; any other value, including null, disables it.
    /// </summary>
    private void SetControls(string formUid, IComplaint udo)
    {
      var form = ConnectionHolder.Application.Forms.Item(formUid);
      try
      {
        if (udo.U_QualityTest != "Y")
        {
          form.Items.Item("QcTestTbx").Enabled = false;
        }
        else
        {
          form.Items.Item("QcTestTbx").Enabled = true;
        }
      }
      catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex); }

      try
      {
        // Each known status enables exactly one of the four date text boxes, e.g. "ST" enables
        // StrDatTbx and disables the other three; a status outside the four cases leaves all of
        // them as they were.
        switch (udo.U_Status)
        {
          case "CR":
            form.Items.Item("CrdDatTbx").Enabled = true;
            form.Items.Item("StrDatTbx").Enabled = false;
            form.Items.Item("OnHDatTbx").Enabled = false;
            form.Items.Item("CldDatTbx").Enabled = false;
            break;
          case "ST":
            form.Items.Item("CrdDatTbx").Enabled = false;
            form.Items.Item("StrDatTbx").Enabled = true;
            form.Items.Item("OnHDatTbx").Enabled = false;
            form.Items.Item("CldDatTbx").Enabled = false;
            break;
          case "OH":
            form.Items.Item("CrdDatTbx").Enabled = false;
            form.Items.Item("StrDatTbx").Enabled = false;
            form.Items.Item("OnHDatTbx").Enabled = true;
            form.Items.Item("CldDatTbx").Enabled = false;
            break;
          case "CL":
            form.Items.Item("CrdDatTbx").Enabled = false;
            form.Items.Item("StrDatTbx").Enabled = false;
            form.Items.Item("OnHDatTbx").Enabled = false;
            form.Items.Item("CldDatTbx").Enabled = true;
            break;

        }
      }
      catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex); }

      try
      {
        // Types "C" and "S" enable the business partner boxes. "I" disables them and blanks
        // U_BpCode and U_BpContactCode on the udo object passed in, which this method does not
        // write back to the form. Any other type changes nothing.
        switch (udo.U_ComplaintType)
        {
          case "C":
          case "S":
            form.Items.Item("BpCodTbx").Enabled = true;
            form.Items.Item("BpCPerTbx").Enabled = true;
            break;
          case "I":
            udo.U_BpCode = "";
            udo.U_BpContactCode = 0;
            form.Items.Item("BpCodTbx").Enabled = false;
            form.Items.Item("BpCPerTbx").Enabled = false;
            break;
        }
      }
      catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, showMessageToUser: true, ex); }
      // Released outside the try blocks, since each block catches its own errors.
      Tools.Memory.ReleaseComObject(form);
    }
  }
}
