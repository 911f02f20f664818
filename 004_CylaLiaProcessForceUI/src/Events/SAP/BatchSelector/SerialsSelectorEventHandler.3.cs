/*
 * Drives a batch/serial selection form by filling and protecting revision columns and by opening a
 * custom serial generator in place of the standard creation step. Loading adds a "ChildUID" user
 * data source and stores the generator list under the "BatchData" resource; later handlers read
 * both. OpenBatchCreator finds the generator entry for the selected document line, opens the child
 * form and records its UID in "ChildUID". While that UID is set, the close and activate handlers
 * move focus to the child. Validation copies the entry's revision into empty revision cells of
 * matrix "3".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
  [EnableEvent("21")]
  internal class SerialsSelectorEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// While a child form UID is recorded, closing is cancelled and the child is selected instead.
    /// Nothing in this handler clears the value, so it keeps blocking the close as long as that
    /// child can be selected. Any error is caught, and the close then proceeds.
    /// </summary>
    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var childFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
        if (!string.IsNullOrEmpty(childFormUID))
        {
          ConnectionHolder.Application.Forms.Item(childFormUID).Select();
          SetBubbleEvent(false);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Same check as on close: activating this form passes focus straight to the recorded child, so
    /// the child stays in front.
    /// </summary>
    public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var childFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;

        if (!string.IsNullOrEmpty(childFormUID))
        {
          SetBubbleEvent(false);
          ConnectionHolder.Application.Forms.Item(childFormUID).Select();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Adds the revision code choose-from-list to the "U_Revision" column of matrix "3".
    /// </summary>
    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Must run before the other handlers, which read "ChildUID" (120 characters) and the
    /// "BatchData" resource. The list is taken from the static
    /// BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData at load time, so each form keeps the
    /// list that was current when it opened.
    /// </summary>
    public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
        FormDataHolder.SetResource(FormUID, "BatchData", BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Limits the revision list to revisions of the item on the selected line of matrix "43". The
    /// line number output is discarded.
    /// </summary>
    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var cflEvent = itemEvent.CFL_Event;
        if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
        {
          var form = itemEvent.CurrentForm;
          ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, GetSelectedItemCode(form, out _));
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Uses only the first selected object, even when several are chosen. Its U_Code and
    /// U_Description go into the event's row of matrix "3".
    /// </summary>
    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var cflEvent = itemEvent.CFL_Event;

        if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
        {
          switch (cflEvent.ChooseFromListUID)
          {
            case "CFL_RevisionCode":
              var form = itemEvent.CurrentForm;
              ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
              break;
          }
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Besides the attribute filter, only events from forms of type 41 reach these handlers.
    /// </summary>
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      try
      {
        var handle = itemEvent.FormType == 41;
        return handle;
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// For the four listed licences, pressing item "44" opens the custom generator and cancels the
    /// standard action. Any other licence keeps standard handling and repositions the active window
    /// afterwards.
    /// </summary>
    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID == "44")
        {
          var permission = PermissionsManager.ReturnUserLicence();
          if (permission != "None" && (permission == "CT_LimitedCrm" || permission == "CT_LimitedFinancial" || permission == "CT_LimitedLogistics" || permission == "CT_Professional"))
          {
            OpenBatchCreator(itemEvent);
            SetBubbleEvent(false);
            return;
          }

          SetBubbleEvent(true);
          new Task(MakeSapWindowVisible).Start();
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// The IsChangingRevision check keeps a fill from starting while FillRevisionColumns is itself
    /// writing cells. Columns are filled only when "U_Revision" is visible.
    /// </summary>
    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (!IsChangingRevision && ((Matrix)itemEvent.CurrentForm.Items.Item("3").Specific).Columns.Item("U_Revision").Visible)
        {
          FillRevisionColumns(itemEvent);
        }
        base.OnValidateAfter(FormUID, ref itemEvent);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// With a licence, the generator opens only for entry index 0 of combo "234000003". Other
    /// entries return without changing the bubble setting.
    /// </summary>
    public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID == "234000003")
        {
          var permission = PermissionsManager.ReturnUserLicence();
          if (permission != "None" && (permission == "CT_LimitedCrm" || permission == "CT_LimitedFinancial" || permission == "CT_LimitedLogistics" || permission == "CT_Professional"))
          {
            if (itemEvent.PopUpIndicator == 0)
            {
              OpenBatchCreator(itemEvent);
              SetBubbleEvent(false);
            }
            return;
          }
          SetBubbleEvent(true);
          new Task(MakeSapWindowVisible).Start();
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Runs on a background task. It waits 500 ms, then moves the form active at that moment to
    /// left 300, top 10 and makes it visible.
    /// </summary>
    private void MakeSapWindowVisible()
    {
      Thread.Sleep(500);
      var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
      activeForm.Left = 300;
      activeForm.Top = 10;
      activeForm.VisibleEx = true;
      activeForm.Visible = true;
    }

    /// <summary>
    /// Matrix rows are 1-based and data source offsets 0-based, so selected row 3 reads offset 2.
    /// </summary>
    private void OpenBatchCreator(PItemEvent itemEvent)
    {
      var dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
      var matrix = itemEvent.CurrentForm.Items.Item("43").Specific as Matrix;
      var rowIndex = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
      var lineNum = Convert.ToInt32(dbDataSource.GetValue("LineNum", rowIndex - 1).Trim());
      var itemCode = dbDataSource.GetValue("ItemCode", rowIndex - 1).Trim();
      var warehouse = dbDataSource.GetValue("WhseCode", rowIndex - 1).Trim();
      var quantity = double.Parse(dbDataSource.GetValue("DocQuan", rowIndex - 1).Trim(), CultureInfo.InvariantCulture);
      // Column "36" holds the quantity already selected on that row.
      double selectedBatchQuantity = double.Parse(matrix.GetCellSpecific("36", rowIndex).Value, CultureInfo.InvariantCulture);

      // The entry is matched on both item code and document line, so the same item on two lines
      // yields separate entries.
      var itemGenerate = (FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>).FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
      if (itemGenerate != null)
      {
        // The remaining quantity is passed to the generator: with DocQuan 10 and 4 already
        // selected, Quantity becomes 6. This overwrites the shared entry in the list.
        itemGenerate.Quantity = quantity - selectedBatchQuantity;
        GenerateSerialsForm.Data = itemGenerate;
        GenerateSerialsForm.ParentFormType = GenerateSerialsForm.ParentType.SAP;
        GenerateSerialsForm.Whs = warehouse;
        GenerateSerialsForm.ParentFormUID = itemEvent.FormUID;
        // The static GenerateSerialsForm fields must be set before LoadForm, since the new form is
        // given no other input here.
        var batchCreatorForm = FormDispatcher.Dispatch("DORBEFEN_SerGenSP").LoadForm();

        // Recording the child UID activates the focus-forwarding logic in the close and activate
        // handlers.
        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = batchCreatorForm.UniqueID;
      }
    }

    /// <summary>
    /// Returns the untrimmed ItemCode of the selected row in matrix "43". lineNum is -1 when
    /// LineNum does not parse as an integer. The COM objects are released even if reading fails.
    /// </summary>
    private string GetSelectedItemCode(Form form, out int lineNum)
    {
      var items = form.Items;
      var matrixItem = items.Item("43");
      var matrix = matrixItem.Specific as Matrix;
      var dataSources = form.DataSources;
      var dbDataSources = dataSources.DBDataSources;
      var sbdr = dbDataSources.Item("SBDR");
      try
      {
        var rowNum = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
        var itemCode = sbdr.GetValue("ItemCode", rowNum - 1);

        if (!int.TryParse(sbdr.GetValue("LineNum", rowNum - 1), out lineNum))
        {
          lineNum = -1;
        }

        return itemCode;
      }
      finally
      {
        Memory.ReleaseComObject(sbdr, dbDataSources, dataSources, matrix, matrixItem, items);
      }
    }

    /// <summary>
    /// Does nothing unless this form is the selected one.
    /// </summary>
    private void FillRevisionColumns(PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      if (!form.Selected)
      {
        return;
      }

      var dataSources = form.DataSources;
      var dbDataSources = dataSources.DBDataSources;
      var sbdrDataSource = dbDataSources.Item("SBDR");
      var items = form.Items;
      var revisionSelectionMatrixItem = items.Item("3");
      Matrix revisionSelectionMatrix = revisionSelectionMatrixItem.Specific;
      var revisionSelectionMatrixColumns = revisionSelectionMatrix.Columns;
      var baseMatrixItem = items.Item("43");
      Matrix baseMatrix = baseMatrixItem.Specific;


      try
      {
        // Freezing stops the matrix from redrawing for each cell written; the outer finally always
        // unfreezes it.
        form.Freeze(true);
        for (var rowNum = 1; rowNum <= revisionSelectionMatrix.RowCount; rowNum++)
        {
          var selectedQuantityMatrixCell = revisionSelectionMatrixColumns.Item("1").Cells.Item(rowNum);
          EditText selectedQuantityCell = selectedQuantityMatrixCell.Specific;
          var newlySelectedQuantityMatrixCell = revisionSelectionMatrixColumns.Item("54").Cells.Item(rowNum);
          EditText newlySelectedQuantityCell = newlySelectedQuantityMatrixCell.Specific;
          var returnedSelectedQuantityMatrixCell = revisionSelectionMatrixColumns.Item("53").Cells.Item(rowNum);
          EditText returnedSelectedQuantityCell = returnedSelectedQuantityMatrixCell.Specific;
          var revisionMatrixCell = revisionSelectionMatrixColumns.Item("U_Revision").Cells.Item(rowNum);
          EditText revisionCell = revisionMatrixCell.Specific;
          var revisionDescriptionMatrixCell = revisionSelectionMatrixColumns.Item("U_RevisionDesc").Cells.Item(rowNum);
          EditText revisionDescriptionCell = revisionDescriptionMatrixCell.Specific;
          try
          {
            // A row counts as already done only when both revision and description are present; a
            // code without a description is filled again.
            var isRevisionSet = !string.IsNullOrEmpty(revisionCell.Value) && !string.IsNullOrEmpty(revisionDescriptionCell.Value);
            // A row qualifies when any of columns "1", "54" or "53" holds a value.
            var quantityChanged = !string.IsNullOrEmpty(selectedQuantityCell.Value) || !string.IsNullOrEmpty(newlySelectedQuantityCell.Value) || !string.IsNullOrEmpty(returnedSelectedQuantityCell.Value);

            if (isRevisionSet || !quantityChanged)
            {
              continue;
            }


            // Raised around the write so that validate events caused by setting cell values do not
            // start another fill.
            IsChangingRevision = true;
            try
            {
              // The base row is read from matrix "43" on each pass, so every qualifying row gets
              // the revision of the same document line.
              var rowNum1 = baseMatrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
              var itemCode = sbdrDataSource.GetValue("ItemCode", rowNum1 - 1).Trim();
              var lineNum = Convert.ToInt32(sbdrDataSource.GetValue("LineNum", rowNum1 - 1).Trim());

              if (!string.IsNullOrEmpty(itemCode))
              {
                var itemGenerate = (FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>)?
                  .FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);

                if (itemGenerate != null)
                {
                  // Writing a cell moves the focus, so the focus is saved here and restored after
                  // the two values are set.
                  var cellFocus = revisionSelectionMatrix.GetCellFocus();
                  try
                  {
                    revisionCell.Value = itemGenerate.Revision;
                    revisionDescriptionCell.Value = itemGenerate.RevisionDscRiption;

                    revisionSelectionMatrix.SetCellFocus(cellFocus.rowIndex, cellFocus.ColumnIndex);
                  }
                  catch (Exception)
                  {
                  }
                }
              }
            }
            finally
            {
              IsChangingRevision = false;
            }
          }
          finally
          {
            // Per-row COM wrappers are released in reverse order of creation, whether the row was
            // skipped or filled.
            Memory.ReleaseComObject(revisionDescriptionCell, revisionDescriptionMatrixCell, revisionCell, revisionMatrixCell, returnedSelectedQuantityCell, returnedSelectedQuantityMatrixCell, newlySelectedQuantityCell, newlySelectedQuantityMatrixCell, selectedQuantityCell, selectedQuantityMatrixCell);
          }
        }
      }
      finally
      {
        Memory.ReleaseComObject(baseMatrix, baseMatrixItem, revisionSelectionMatrixColumns, revisionSelectionMatrix, revisionSelectionMatrixItem, items, sbdrDataSource, dbDataSources, dataSources);
        form.Freeze(false);
      }
    }
  }
}
