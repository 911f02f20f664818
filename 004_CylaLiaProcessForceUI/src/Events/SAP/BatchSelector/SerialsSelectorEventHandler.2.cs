/*
 * Handles events for forms of type 21: it adds a revision-code choose-from-list to matrix "3", and
 * for users with certain licences it replaces the action of item "44" and combo "234000003" with a
 * custom serial generation form. Before load, a "ChildUID" user data source is created and the
 * batch list from BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData is stored under this
 * form's UID as "BatchData". OpenBatchCreator reads that list, opens the generator and writes its
 * UID into ChildUID, after which the close and activate handlers send focus to that child.
 * FillRevisionColumns reads the same list to fill blank revision cells after validation, with
 * IsChangingRevision set while it writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Licencing; 
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [CylaLia.Core.UI.Attributes.EnableEvent("21")]
    class SerialsSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// While ChildUID holds a value, the close is cancelled and the child form is selected
        /// instead. If anything throws, for example because no form with that UID exists, the
        /// exception is swallowed before SetBubbleEvent(false) runs, so the close goes ahead.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var childUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUid))
                {
                    ConnectionHolder.Application.Forms.Item(childUid).Select();
                    SetBubbleEvent(false);

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each activation of this form while ChildUID is set moves focus straight to the child
        /// form. Any exception is swallowed and the activation stays as it was.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var childUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUid))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(childUid).Select();

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Attaches the revision-code choose-from-list to column "U_Revision" of matrix "3" once
        /// the form exists.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm,"3","U_Revision");
        }

        /// <summary>
        /// ChildUID (short text, 120 characters) must be added here, before any other handler reads
        /// it. The batch data is taken from the static OnOpenBatchSelectorData at load time, so
        /// later changes to that field do not reach this form.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            FormDataHolder.SetResource(FormUID,  "BatchData", BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
        }

        /// <summary>
        /// Limits the revision list to the item code of the row selected in matrix "43". The line
        /// number from GetSelectedItemCode is discarded.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            if (cflEvent.ChooseFromListUID== "CFL_RevisionCode")
            {

                var form = itemEvent.CurrentForm;
                
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID,GetSelectedItemCode(form,out _));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            // Acts only when the revision list returned at least one row. The first row's U_Code
            // and U_Description are written into row itemEvent.Row of matrix "3".
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count != 0 && cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;

                ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3","U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code",0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
            }
        }

        /// <summary>
        /// Accepts only form type 21, the same type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = itemEvent.FormType == 21;

        

            return result;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Users with one of the four listed licences get the custom generator, and the SAP
            // action is cancelled. Every other licence, including "None", lets SAP handle the
            // press.
            if (itemEvent.ItemUID == "44")
            {
                var licenseName = PermissionsManager.ReturnUserLicence();
                if (licenseName != "None")
                    if (licenseName == "CT_LimitedCrm" ||
                        licenseName == "CT_LimitedFinancial" ||
                        licenseName == "CT_LimitedLogistics" ||
                        licenseName == "CT_Professional")
                    {
                        
                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                        return;
                    }

                SetBubbleEvent(true);

                // The task is started and not awaited. MakeSapWindowVisible runs after this
                // handler returns.
                new Task(MakeSapWindowVisible).Start();
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (! IsChangingRevision)
                if (((Matrix)itemEvent.CurrentForm.Items.Item("3").Specific).Columns.Item("U_Revision").Visible)
                    FillRevisionColumns(itemEvent);

            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "234000003")
            {
                var licenseName = PermissionsManager.ReturnUserLicence();
                if (licenseName != "None")
                    if (licenseName == "CT_LimitedCrm" ||
                        licenseName == "CT_LimitedFinancial" ||
                        licenseName == "CT_LimitedLogistics" ||
                        licenseName == "CT_Professional")
                    {
                        
                        // The custom generator opens only when PopUpIndicator is No. For any other
                        // value the handler returns without touching the bubble flag, so SAP
                        // handles the event.
                        if (itemEvent.PopUpIndicator != PopUpIndicatorEnum.No)
                            return;
                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                        return;
                    }

                SetBubbleEvent(true);
                new Task(MakeSapWindowVisible).Start();
            }
        }


        #region Private Methods


        #region Find And Open Batch Creator
        /// <summary>
        /// Runs on a thread-pool thread. After a 500 ms wait it moves whichever form is active at
        /// that moment to left 300 and top 10, then makes it visible.
        /// </summary>
        private void MakeSapWindowVisible()
        {
            Thread.Sleep(500);
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            activeForm.Left = 300;
            activeForm.Top = 10;
            activeForm.VisibleEx = true;
            activeForm.Visible = true;
        }

        /// <summary>
        /// Uses the row selected in matrix "43" to read the line number, item code, warehouse and
        /// document quantity from SBDR. The matching BatchGenerateItem gets a quantity reduced by
        /// the bin allocation in column "36". For example, DocQuan 10 with 4 already allocated
        /// gives Quantity 6.
        /// </summary>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            var activeForm = itemEvent.CurrentForm;
            var dbSource = activeForm.DataSources.DBDataSources.Item("SBDR");
            var matrix = activeForm.Items.Item("43").Specific as Matrix;

            // GetNextSelectedRow is one-based and the data source is zero-based, so the row index
            // is shifted down by one. If no row is selected, nothing opens.
            var rowIndex = matrix.GetNextSelectedRow() - 1;
            if (rowIndex < 0)
                return;
            var lineNum = Convert.ToInt32(dbSource.GetValue("LineNum", rowIndex).Trim());
            var itemCode = dbSource.GetValue("ItemCode", rowIndex).Trim();
            var whs = dbSource.GetValue("WhseCode", rowIndex).Trim();
            var quantity = double.Parse(dbSource.GetValue("DocQuan", rowIndex).Trim(),
                System.Globalization.CultureInfo.InvariantCulture);
            // Matrix cells are one-based, so the zero-based data source index is shifted back up
            // by one here.
            double binAllocationQuantity = double.Parse(matrix.GetCellSpecific("36", rowIndex + 1).Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);

            var data = (List<BatchGeneratorMenuEventHandler.BatchGenerateItem>) FormDataHolder.GetResource(itemEvent.FormUID, "BatchData");
            // The batch item must match on both item code and document line. With no match, no
            // form opens and ChildUID keeps its previous value.
            var batchItem= data.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
            if (batchItem != null)
            {
                batchItem.Quantity = quantity - binAllocationQuantity;
                // GenerateSerialsForm receives its input through static fields, which are all set
                // before the form is loaded.
                GenerateSerialsForm.Data = batchItem;
                GenerateSerialsForm.ParentFormType = GenerateSerialsForm.ParentType.SAP;
                GenerateSerialsForm.Whs = whs;
                GenerateSerialsForm.ParentFormUID = itemEvent.FormUID;
                
                var newForm = FormDispatcher.Dispatch("DORBEFEN_SerGenSP").LoadForm();
              
                // Storing the new form's UID here is what makes the close and activate handlers
                // redirect focus to it.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = newForm.UniqueID;
            }
        }
        #endregion

        /// <summary>
        /// Returns the untrimmed ItemCode of the row selected in matrix "43". lineNum becomes -1
        /// when LineNum is not an integer.
        /// </summary>
        private string GetSelectedItemCode(Form form, out int lineNum)
        {
            var items = form.Items;
            var item = items.Item("43");
            var matrix = item.Specific as Matrix;
            var dataSources = form.DataSources;
            var dBDataSources = dataSources.DBDataSources;
            var dbSource = dBDataSources.Item("SBDR");
            try
            {
                var rowIndex = matrix.GetNextSelectedRow() - 1;
                var itemCode = dbSource.GetValue("ItemCode", rowIndex);
                if(!int.TryParse(dbSource.GetValue("LineNum", rowIndex), out lineNum))
                    lineNum=-1;

                return itemCode;
            }
            finally
            {
                // The COM wrappers are released in the finally block, even when GetValue throws.
                Memory.ReleaseComObject(new object[] { dbSource, dBDataSources, dataSources, matrix, item, items });
            }
        }
        /// <summary>
        /// Runs only while this form is selected. It goes through every row of matrix "3" (indices
        /// 1 to RowCount) and fills in revision code and description.
        /// </summary>
        private void FillRevisionColumns(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Returns early before any COM object is fetched, so the finally block has nothing to
            // release on that path.
            if (!form.Selected) return;
            var dataSources = form.DataSources;
            var dBDataSources = dataSources.DBDataSources;
            var dbSource = dBDataSources.Item("SBDR");
            var items = form.Items; 
            var matrixItem= items.Item("3");
            var matrix= matrixItem.Specific as Matrix;
            var columns= matrix.Columns;
            var docLineColum = columns.Item("1");
            var docEntryColum = columns.Item("54");
            var itemCodeColumn  = columns.Item("53");
            var itemIdColumn  = columns.Item("U_Revision");
            var itemDscColumn  = columns.Item("U_RevisionDesc");
            var selectionMatrixItem  = items.Item("43");
            var selectionMatrix  = selectionMatrixItem.Specific as Matrix;
            try
            {
                // Freezing keeps the matrix from redrawing once per cell write. The finally block
                // unfreezes it after the release.
                form.Freeze(true);
                for (int i = 1; i <= matrix.RowCount; i++)
                {
                    var docLine = docLineColum.Cells.Item(i);
                    var docLineCell = docLine.Specific as EditText;
                    var docEntry = docEntryColum.Cells.Item(i);
                    var docEntryCell = docEntry.Specific as EditText;
                    var itemCodeItem = itemCodeColumn.Cells.Item(i);
                    var itemCodeCell = itemCodeItem.Specific as EditText;
                    var itemId = itemIdColumn.Cells.Item(i);
                    var itemIdCell = itemId.Specific as EditText;
                    var itemDsc = itemDscColumn.Cells.Item(i);
                    var itemDscCell = itemDsc.Specific as EditText;
                    try
                    {
                        // A row is skipped if both revision fields already hold values, or if its
                        // line, entry and item code cells are all empty. A row with a revision
                        // code but an empty description is filled again.
                        var revisionSet = !string.IsNullOrEmpty(itemIdCell.Value) && !string.IsNullOrEmpty(itemDscCell.Value);
                        var keysSet = !string.IsNullOrEmpty(docLineCell.Value) || !string.IsNullOrEmpty(itemCodeCell.Value) || !string.IsNullOrEmpty(docEntryCell.Value);
                        if (revisionSet || !keysSet)
                            continue;
                        // OnValidateAfter does not start a new fill while this flag is set. The
                        // inner finally always clears it again.
                        IsChangingRevision = true; 
                        try
                        {
                            // The lookup uses the row selected in matrix "43", not row i. As a
                            // result, every row that qualifies receives the same revision.
                            var rowIndex = selectionMatrix.GetNextSelectedRow() - 1;
                            var itemCode = dbSource.GetValue("ItemCode", rowIndex).Trim();
                            var lineNum = Convert.ToInt32(dbSource.GetValue("LineNum", rowIndex).Trim());                    
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                var data = (List<BatchGeneratorMenuEventHandler.BatchGenerateItem>) FormDataHolder.GetResource(itemEvent.FormUID, "BatchData");
                                var d = data?.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
                                if (d!=null)
                                {
                                    // The focused cell is saved so that focus can be restored
                                    // after both values are written. An exception from the writes
                                    // is swallowed so that the loop goes on to the next row.
                                    var savedCell = matrix.GetCellFocus();
                                    try
                                    {
                                        itemIdCell.Value = d.Revision;
                                        itemDscCell.Value = d.RevisionDscRiption;
                                        matrix.SetCellFocus(savedCell.rowIndex,savedCell.ColumnIndex);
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
                        // The per-row cell wrappers are released on every iteration, including
                        // skipped rows, because continue still runs this finally block.
                        Memory.ReleaseComObject(new object[] { itemDscCell, itemDsc, itemIdCell, itemId, itemCodeCell, itemCodeItem, docEntryCell, docEntry, docLineCell, docLine });
                    }
                }
            }
            finally
            {
                // Releases the matrix, column and data source wrappers fetched before the loop.
                // The columns fetched one by one are not in this list.
                Memory.ReleaseComObject(new object[] { selectionMatrix, selectionMatrixItem, columns, matrix, matrixItem, items, dbSource, dBDataSources, dataSources });
                form.Freeze(false);
            }
        }
        #endregion
    }
}
