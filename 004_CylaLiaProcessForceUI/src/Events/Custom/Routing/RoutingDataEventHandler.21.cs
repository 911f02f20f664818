/*
 * Handles data events of the DORBEFEN_Routing form. Before add and update, it copies three form
 * data tables into their DB data sources and builds a routing document from the form; if the
 * document's checks fail or throw, it rejects the action through SetBubbleEvent. After add and
 * update, it runs the document's after-action logic, and after add and delete it empties the
 * operation code combo box. An update spans two events that share the tmpForm and tmpRtgUdo
 * fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same update.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Diagnostics.Alerts;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.IoC;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Core;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.BusinessLogic.Documents.Routing;
using CylaLia.Core.Diagnostics.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Database.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
  [EnableEvent("DORBEFEN_Routing")]
  internal partial class RoutingDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Rejects the add when the routing document built from the form fails LoadToFormBeforeAdd or
    /// when any step throws; each failure path passes a message to SetBubbleEvent(false, ...).
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      // Freezing stops repainting while the data sources are rewritten; the finally block
      // unfreezes the form on every path, including exceptions.
      form.Freeze(true);
      try
      {
        var doc =
          UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BomDoc) as IRouting;
        DataTable operationsDataTable = form.DataSources.DataTables.Item("OprRPrDT");
        var oprPrpdbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
        List<string> oprPrpColumns=new List<string>(){"U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode"};
        // Each copy moves only the named columns from a form data table into its DB data source.
        // All three copies run before LoadFromForm, so the document is loaded from sources that
        // already hold the data table rows.
        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationsDataTable, oprPrpdbDataSource, oprPrpColumns);
        DataTable resDataTable = form.DataSources.DataTables.Item("OprRscDT");
        var resDBds = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
        List<string> resDtColumns=new List<string>(){"U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode"};
        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resDataTable, resDBds, resDtColumns);
        DataTable prpDataTable = form.DataSources.DataTables.Item("OprPrpDT");
        var oprPrpDbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
        List<string> prpColumns=new List<string>(){"U_RtgCode", "U_RtgOprCode", "U_PrpCode"};
        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(prpDataTable, oprPrpDbDataSource, prpColumns);

        (doc as UIUDOBean).LoadFromForm(form);
        // A false result means the document rejected the data, and its ErrorDescription becomes
        // the message that cancels the add.
        if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
        {
          SetBubbleEvent(false, doc.ErrorDescription);
        }
        else
        {
          SetBubbleEvent(true);
        }
      }
      catch (ResourceTimesNotValidException ex)
      {
        // The specific catch blocks act the same as the general one below: each cancels the add
        // with the exception text.
        SetBubbleEvent(false, ex.Message);
      }
      catch (OperationResourceInvalidCycleValueException ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      catch (UDOException ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    /// <summary>
    /// Runs only when the add succeeded. It then clears the operation codes and rebuilds the
    /// routing document from the saved form to run AfterAdd.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      if (businessObjectInfo.ActionSuccess)
      {
        ResetOperationCodeComboBox(businessObjectInfo.FormUID);
        tmpForm = businessObjectInfo.CurrentForm;
        tmpForm.Freeze(true);
        // Stored in the shared fields, which OnFormDataUpdateBefore later overwrites.
        tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BomDoc) as IRouting;
        try
        {
          (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
          // AfterAdd is reached only when LoadToFormBeforeUpdate returns true; otherwise the
          // after-add step is skipped without any message.
          if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
          {
            (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
          }
        }
        catch (Exception ex)
        {
          // Because this is an after event, errors are only shown on the status bar and do not
          // cancel anything.
          ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
            BoStatusBarMessageType.smt_Error);
        }
      }

      // Unfreezes on every path, including when the add failed and nothing was frozen in this
      // method.
      businessObjectInfo.CurrentForm.Freeze(false);
    }

    /// <summary>
    /// Prepares tmpRtgUdo for OnFormDataUpdateAfter, which uses it without creating it again, so
    /// this must run first for the same update.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      tmpForm = businessObjectInfo.CurrentForm;
      tmpForm.Freeze(true);
      try
      {
        // The same column copies as in OnFormDataAddBefore, done before LoadFromForm for the same
        // reason.
        tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BomDoc) as IRouting;
        DataTable operationsDataTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
        var oprPrpdbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
        List<string> oprPrpColumns=new List<string>(){"U_RtgCode",
          "U_RtgOprCode",
          "U_RtgOprRscCode",
          "U_PrpCode"
        };

        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationsDataTable, oprPrpdbDataSource, oprPrpColumns);

        DataTable resDataTable = tmpForm.DataSources.DataTables.Item("OprRscDT");
        var resDBds = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
        List<string> resDtColumns=new List<string>(){"U_RtgCode",
          "U_RtgOprCode",
          "U_RtgOprRscCode",
          "U_RscCode"};
        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resDataTable, resDBds, resDtColumns);

        var prpDataTable = tmpForm.DataSources.DataTables.Item("OprPrpDT");
        var oprPrpDbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
        List<string> prpColumns=new List<string>(){"U_RtgCode",
          "U_RtgOprCode",
          "U_PrpCode"
        };
        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(prpDataTable, oprPrpDbDataSource, prpColumns);
        (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
        // Only failure is signalled here; unlike the add path, no SetBubbleEvent(true) call is
        // made on success.
        if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
        {
          SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
        }
      }
      catch (ResourceTimesNotValidException ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      catch (OperationResourceInvalidCycleValueException ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      catch (Exception ex)
      {
        // Unexpected errors show the translated DORBEFEN_UpdateError text, a colon and the
        // exception message, then cancel without passing a message to SetBubbleEvent.
        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short,
          BoStatusBarMessageType.smt_Error);
        SetBubbleEvent(false);
      }
      finally
      {
        // The form is unfrozen here only when the update is cancelled. When the update proceeds,
        // it stays frozen until OnFormDataUpdateAfter unfreezes it.
        if (!GetBubbleEvent())
        {
          tmpForm.Freeze(false);
        }
      }
    }

    /// <summary>
    /// Uses tmpRtgUdo as left by OnFormDataUpdateBefore, reloads the form from it without combo
    /// boxes, and sets the "Load" flag to 1.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
      }
      catch (Exception ex)
      {
        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
          BoStatusBarMessageType.smt_Error);
      }

      (tmpRtgUdo as global::CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(form);
      
      try
      {
        // Item throws when the "Load" user data source does not exist yet; the catch creates it as
        // a short number of size 5 and then sets it.
        form.DataSources.UserDataSources.Item("Load").Value = "1";
      }
      catch
      {
        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
        form.DataSources.UserDataSources.Item("Load").Value = "1";
      }
      // Releases the freeze set in OnFormDataUpdateBefore.
      form.Freeze(false);
    }

    /// <summary>
    /// Cancels the delete when the document loaded from the form reports CanDelete as false or when
    /// loading throws.
    /// </summary>
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      IRouting doc = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BomDoc);
      try
      {
        form.Freeze(true);
        (doc as UIUDOBean).LoadFromForm(form);
        if (!doc.CanDelete())
        {
          SetBubbleEvent(false, doc.ErrorDescription);
        }
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    /// <summary>
    /// After a successful delete, only the operation code combo box is cleared.
    /// </summary>
    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      if (businessObjectInfo.ActionSuccess)
      {
        ResetOperationCodeComboBox(businessObjectInfo.FormUID);
      }
    }

    /// <summary>
    /// Resets the "Load" flag to 0 before a record loads, creating the data source on first use in
    /// the same way as OnFormDataUpdateAfter.
    /// </summary>
    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.DataSources.UserDataSources.Item("Load").Value = "0";
      }
      catch
      {
        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
        form.DataSources.UserDataSources.Item("Load").Value = "0";
      }
    }

    /// <summary>
    /// There is no catch here, so exceptions from loading propagate once the finally block has
    /// unfrozen the form.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BomDoc) as IRouting;
        (doc as UIUDOBean).LoadFromForm(form);
        (doc as UIUDOBean).LoadToForm(form);
        // Outside view mode, the form is set to OK mode, and the routing code field stays editable
        // only while the document can still be deleted.
        if (form.Mode != BoFormMode.fm_VIEW_MODE)
        {
          form.Mode = BoFormMode.fm_OK_MODE;
          if (!doc.CanDelete())
          {
            form.Items.Item("rtgCodBox")
              .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
          }
          else
          {
            form.Items.Item("rtgCodBox")
              .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
          }
        }
      }
      finally
      {
        form.Freeze(false);
      }
    }

    /// <summary>
    /// Returns true only for forms of type DORBEFEN_Routing, the same id given in the EnableEvent
    /// attribute.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
    }

    /// <summary>
    /// Removes every valid value by deleting index 0 until Count reaches 0 (three values take three
    /// removals), then clears the bound OprCdCbxDS user data source.
    /// </summary>
    private void ResetOperationCodeComboBox(string formUid)
    {
      var form = ConnectionHolder.Application.Forms.Item(formUid);
      var oprCodeComboBox = form.Items.Item("rtgOprCbx").Specific as ComboBox;
      while (oprCodeComboBox.ValidValues.Count != 0)
      {
        oprCodeComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
      }

      form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx =
        string.Empty;
    }
  }
}
