/*
 * Drives add, update, delete and load of an operation record on the DORBEFEN_Operation form.
 * Before add and update, it copies the PerRes grid table into @DORBEFEN_OPR3 and loads an
 * operation document from the form. If the document rejects the data, the event is cancelled with
 * an error text. Update-before stores its document in the udo field, which update-after reuses, so
 * the two run as a pair. Loading clears data tables, locks cycle-capacity cells and sets whether
 * the operation code is editable. A "Load" user data source is set to 0 before loading and to 2
 * after an update reload.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
  [EnableEvent("DORBEFEN_Operation")]
  class OperationDataEventHandler : ApplicationDataEvent
  {
    public OperationDataEventHandler()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The active form is used here rather than businessObjectInfo.CurrentForm.
      SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        oForm.Freeze(true);
        IOperation operationUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

        // The PerRes data table is only a grid buffer; it is copied into @DORBEFEN_OPR3 before
        // loading the UDO so those rows are included in validation and save.
        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oForm.DataSources.DataTables.Item("PerRes"), oForm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"), new List<string>() { "U_OprRscCode" }, new List<string>() { "U_LineNum" });

        (operationUDO as UIUDOBean).LoadFromForm(oForm);

        // If LoadToFormBeforeAdd returns false, the add is cancelled with the document's error
        // description. If it returns true, the add proceeds, and the finally block still unfreezes
        // the form after the return.
        if (!(operationUDO as UIUDOBean).LoadToFormBeforeAdd(oForm))
        {
          SetBubbleEvent(false, operationUDO.ErrorDescription);
        }
        else
        {
          SetBubbleEvent(true);
          return;
        }
      }
      catch (UDOException ex)
      {
        // All three catch blocks cancel the add with the exception message; they differ only in
        // the exception type.
        SetBubbleEvent(false, ex.Message);
      }
      catch (OperationResourceInvalidCycleValueException ex)
      {

        SetBubbleEvent(false, ex.Message);
      }
      catch (System.Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }
      finally
      {
        oForm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Runs only when the add succeeded.
      if (businessObjectInfo.ActionSuccess)
      {
        try
        {
          SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
          ComboBox cbResouce = oForm.Items.Item("resCbx").Specific as ComboBox;
          // If the resource combo box has focus, focus moves to oprCodBox before its values are
          // cleared.
          if (cbResouce.Active)
          {
            cbResouce.Active = false;

            (oForm.Items.Item("oprCodBox").Specific as EditText).Active = true;
          }

          // Removes values by index from last to first so the remaining indexes stay valid; with 3
          // values it removes 2, 1, 0.
          for (int i = cbResouce.ValidValues.Count - 1; i >= 0; i--)
          {
            cbResouce.ValidValues.Remove(i, BoSearchKey.psk_Index);
          }

          
          // oForm2 is the same CurrentForm as oForm and is frozen only for the document steps.
          SAPbouiCOM.Form oForm2 = businessObjectInfo.CurrentForm;
          oForm2.Freeze(true);

          IOperation operationUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

          try
          {
            (operationUDO as UIUDOBean).LoadFromForm(oForm2);

            // AfterAdd is called only when LoadToFormBeforeUpdate succeeds. The add has already
            // happened, so failures are shown in the status bar instead of cancelling anything.
            if ((operationUDO as UIUDOBean).LoadToFormBeforeUpdate(oForm2))
            {
              (operationUDO as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
          }
          catch (System.Exception ex)
          {
            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
          }

          // Because of the inner catch, document errors still reach this unfreeze.
          businessObjectInfo.CurrentForm.Freeze(false);
        }
        catch (System.Exception e)
        {
          // Failures in the combo box steps, or anything else outside the inner try, are
          // registered here with the exception.
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("The " + "ValidValues" + " collection of " + "resources" + " related " + "SAPbouiCOM.ComboBox" + " control could not be cleared.", true, e);
        }
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        oForm.Freeze(true);
        // The document is kept in the udo field so OnFormDataUpdateAfter can call AfterUpdate and
        // LoadToForm on it.
        udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oForm.DataSources.DataTables.Item("PerRes"), oForm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"), new List<string>() { "U_OprRscCode" }, new List<string>() { "U_LineNum" });

        (udo as UIUDOBean).LoadFromForm(oForm);

        // A false result cancels the update with the document's error description.
        if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(oForm))
        {
          SetBubbleEvent(false, udo.ErrorDescription);
        }
      }
      catch (UDOException ex)
      {

        SetBubbleEvent(false, ex.Message);
      }
      catch (OperationResourceInvalidCycleValueException ex)
      {

        SetBubbleEvent(false, ex.Message);
      }
      catch (System.Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }
      finally
      {
        oForm.Freeze(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // AfterUpdate receives the success flag and runs whether or not the update succeeded.
      try
      {
        (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
      }
      catch (System.Exception ex)
      {
        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
      }
      frm = ConnectionHolder.Application.Forms.ActiveForm;
      // Add throws when "Load" already exists; the empty catch makes this an ensure-exists step.
      try { frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
      frm.Freeze(true);
      try
      {
        ComboBox cbRes = frm.Items.Item("resCbx").Specific as ComboBox;
        // The selected resource is remembered because LoadToForm refills the form. It is selected
        // again only if one was set.
        var Lastval = cbRes.Selected == null ? "" : cbRes.Selected.Value;
        (udo as UIUDOBean).LoadToForm(frm);
        // "Load" is set to 2 once the reload has finished.
        frm.DataSources.UserDataSources.Item("Load").Value = "2";
        if (!string.IsNullOrEmpty(Lastval))
        {
          cbRes.Select(Lastval, BoSearchKey.psk_ByValue);
        }
      }
      catch (System.Exception ex)
      {
        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
      }
      finally
      {
        frm.Freeze(false);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
      IOperation operationUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation);
      try
      {
        oForm.Freeze(true);

        (operationUDO as UIUDOBean).LoadFromForm(oForm);

        // If CanDelete is false, the delete is cancelled with the document's error description.
        if (!(operationUDO).CanDelete())
        {
          SetBubbleEvent(false, operationUDO.ErrorDescription);
        }
      }
      catch (System.Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }
      finally
      {
        oForm.Freeze(false);
      }
    }

    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form oForm = businessObjectInfo.CurrentForm;
      // Setting the value throws when "Load" is missing; in that case it is added with length 5
      // and then set to 0.
      try { oForm.DataSources.UserDataSources.Item("Load").Value = "0"; }
      catch
      {
        oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
        oForm.DataSources.UserDataSources.Item("Load").Value = "0";
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {

      SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
      // Ensures "Load" exists; the exception on a duplicate add is ignored.
      try { oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
      IOperation oOperation = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
      // Data tables are cleared before the form is read into the document.
      UITools.ClearDataTables(oForm);
      (oOperation as UIUDOBean).LoadFromForm(oForm);
      if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
      {
        SetCapacityCyclesColumnState(oForm, oOperation);

        // In OK mode the operation code stays editable only while the document allows deletion.
        if (!oOperation.CanDelete())
        {
          oForm.Items.Item("oprCodBox")
          .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
        }
        else
        {
          oForm.Items.Item("oprCodBox")
          .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
        }
      }

      (oOperation as UIUDOBean).LoadToForm(oForm);
      // Outside view mode, the form is set back to OK mode after LoadToForm.
      if (oForm.Mode != BoFormMode.fm_VIEW_MODE) oForm.Mode = BoFormMode.fm_OK_MODE;
    }

    private void SetCapacityCyclesColumnState(SAPbouiCOM.Form frm, IOperation udo)
    {
      // Matrix rows are 1-based. lineNumber advances for every resource, including those with an
      // empty code, so it stays aligned with the matrix rows.
      int lineNumber = 1;
      foreach (IOperationResources operationResource in udo.OperationResources)
      {
        if (string.IsNullOrEmpty(operationResource.U_RscCode))
        {
          lineNumber++;
          continue;
        }
        if (operationResource.U_HasCycles == YesNoType.Yes)
        {
          Matrix matrix = frm.Items.Item("Resources").Specific as Matrix;

          // The column position is looked up again for each resource that has cycles.
          int columnNumber = GetCyclesCapacityColumnNumber(matrix);

          // GetCyclesCapacityColumnNumber counts from 1; for example, CycCapCol as the third
          // column gives 3, which becomes 2 here. A missing column gives -1, which becomes -2.
          columnNumber = columnNumber - 1; // from 0

          SetCapacityCyclesFieldState(matrix.CommonSetting, lineNumber, columnNumber);
        }
        lineNumber++;
      }
    }

    private void SetCapacityCyclesFieldState(CommonSetting commonSetting, int lineNumber, int columnNumber)
    {
      // Cells of resources with cycles become read-only in the cycle-capacity column.
      commonSetting.SetCellEditable(lineNumber, columnNumber, false);
    }

    private int GetCyclesCapacityColumnNumber(Matrix matrix)
    {
      int columnNumber = 0;

      foreach (Column column in matrix.Columns)
      {
        columnNumber++;
        if (column.UniqueID == "CycCapCol")
        {
          return columnNumber;
        }
      }
      // Returns -1 when no column has UniqueID CycCapCol.
      return -1;
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // All data events of this handler apply only to forms of type DORBEFEN_Operation.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_Operation");
    }
  }
}
