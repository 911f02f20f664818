/*
 * Extends the type 21 form so that users with one of four licence types get a custom
 * serial-generation form when they press item 44 or choose from combo 234000003, instead of the
 * standard one. At load, a ChildUID user data source is created and batch data from
 * BatchGeneratorMenuEventHandler is stored under this form's UID as "BatchData". OpenBatchCreator
 * later finds the entry for the row selected in matrix 43, adjusts its quantity and passes it to
 * GenerateSerialsForm through static fields. The child's UID is kept in ChildUID, so closing or
 * activating the parent brings the child forward instead. A revision choose-from-list on matrix 3
 * and a validate hook fill U_Revision and U_RevisionDesc, and IsChangingRevision stops re-entry
 * while cells are written.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials;
using CylaLia.ProcessForce.UI.Events.Helpers;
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
    class SerialsSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// When a child form UID is stored, closing is cancelled and the child is selected instead,
        /// so the parent stays open while the child exists. If any exception occurs, such as the
        /// stored UID no longer naming an open form, it is swallowed before SetBubbleEvent runs, so
        /// the close goes ahead.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

            string result = string.Empty;
            try
            {
                result = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(result))
                {
                    ConnectionHolder.Application.Forms.Item(result).Select();
                    SetBubbleEvent(false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Redirects activation of this form to the open child. Here the bubble is cancelled before
        /// Select, so it stays cancelled even if selecting the child throws.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string result = string.Empty;
            try
            {
                result = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(result))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(result).Select();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the revision choose-from-list to column U_Revision of matrix 3 once the form
        /// exists.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
        }

        /// <summary>
        /// Runs before the form is shown. ChildUID (up to 120 characters) must exist before the
        /// close, activate and OpenBatchCreator code reads or writes it. The batch list is captured
        /// now under this form's UID so that later handlers can read it back with
        /// FormDataHolder.GetResource.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            FormDataHolder.SetResource(FormUID, "BatchData", CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL = itemEvent.CFL_Event;
            
            // Limits the revision list to the item of the row selected in matrix 43; the line
            // number returned with it is not used here.
            if (CFL.ChooseFromListUID == "CFL_RevisionCode")
            {
                var sboForm = itemEvent.CurrentForm;
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(sboForm, CFL.ChooseFromListUID, GetSelectedItemCode(sboForm, out int lineNum));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL = itemEvent.CFL_Event;
            // Only the first selected object's U_Code and U_Description are taken, and they are
            // written into the event's row of matrix 3.
            if (CFL != null && CFL.SelectedObjects != null && CFL.SelectedObjects.Rows.Count > 0)
            {
                switch (CFL.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                        var sboForm = itemEvent.CurrentForm;
                        ItemRevisionsHelper.FillRevisionInMatrixRow(sboForm, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, CFL.SelectedObjects.GetValue("U_Code", 0), CFL.SelectedObjects.GetValue("U_Description", 0), true);
                        break;
                }
            }
        }

        /// <summary>
        /// Events are handled only for form type 21 (the client's serial numbers screen).
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 21;
        }

        /// <summary>
        /// For the four listed licence types, item 44 opens the custom serial generator and cancels
        /// SAP's own handling. For any other licence, SAP's handling goes ahead and a background
        /// task adjusts the form it opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "44")
            {
                string licence = CylaLia.Core.Licencing.PermissionsManager.ReturnUserLicence();
                if (licence != "None" && ((licence == "CT_LimitedCrm") || (licence == "CT_LimitedFinancial") || (licence == "CT_LimitedLogistics") || (licence == "CT_Professional")))
                {
                    OpenBatchCreator(itemEvent);
                    SetBubbleEvent(false);
                }
                else
                {
                    SetBubbleEvent(true);
                    new Task(MakeSapWindowVisible).Start();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool task. The 500 ms pause gives SAP time to open its form so that
        /// ActiveForm refers to it; that form is then moved to left 300, top 10 and made visible.
        /// </summary>
        private void MakeSapWindowVisible()
        {
            Thread.Sleep(500);

            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            form.Left = 300;
            form.Top = 10;
            form.VisibleEx = true;
            form.Visible = true;
        }
        /// <summary>
        /// Gathers item code, line, warehouse and quantity for the row selected in matrix 43, then
        /// opens form DORBEFEN_SerGenSP for the matching BatchGenerateItem.
        /// </summary>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            DBDataSource dbSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            Matrix matrix = itemEvent.CurrentForm.Items.Item("43").Specific as Matrix;

            int selectedRow = matrix.GetNextSelectedRow();
            if (selectedRow < 1)
                return;

            // Matrix rows are 1-based while data source offsets are 0-based, hence selectedRow -
            // 1; with no row selected nothing opens.
            int lineNum = Convert.ToInt32(dbSource.GetValue("LineNum", selectedRow - 1).Trim());
            string itemCode = dbSource.GetValue("ItemCode", selectedRow - 1).Trim();
            string whs = dbSource.GetValue("WhseCode", selectedRow - 1).Trim();
            // Both quantities are parsed with the invariant culture, so they are read with a dot
            // as the decimal separator.
            double qty = double.Parse(dbSource.GetValue("DocQuan", selectedRow - 1).Trim(), CultureInfo.InvariantCulture);

            double sapQty = double.Parse(matrix.GetCellSpecific("36", selectedRow).Value, CultureInfo.InvariantCulture);
            var data = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>;
            // Entries are matched on both ItemCode and DocLine; when nothing matches, no form
            // opens.
            var selectedItem = data.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);

            if (selectedItem != null)
            {
                // The quantity passed on is the document quantity minus the value in column 36;
                // for example, DocQuan 10 and 4 in column 36 give 6. This changes the stored list
                // entry itself.
                selectedItem.Quantity = qty - sapQty;
                // Data reaches the child only through these static fields, which are all set
                // before the form is dispatched.
                GenerateSerialsForm.Data = selectedItem;
                GenerateSerialsForm.ParentFormType = GenerateSerialsForm.ParentType.SAP;
                GenerateSerialsForm.Whs = whs;
                GenerateSerialsForm.ParentFormUID = itemEvent.FormUID;
                var form = FormDispatcher.Dispatch("DORBEFEN_SerGenSP").LoadForm();
                // Storing the child UID here is what makes the close and activate handlers
                // redirect to the child.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = form.UniqueID;
            }
        }
        /// <summary>
        /// Returns the untrimmed ItemCode of the first selected row of matrix 43 and its LineNum;
        /// lineNum is -1 when LineNum does not parse as an integer. The COM wrappers are released
        /// in the finally block in reverse order of acquisition, whether or not reading succeeds.
        /// </summary>
        private string GetSelectedItemCode(Form form, out int lineNum)
        {
            var items = form.Items;
            var item = items.Item("43");
            var matrix = item.Specific as Matrix;
            var sources = form.DataSources;
            var dbSources = sources.DBDataSources;
            var dbSource = dbSources.Item("SBDR");
            try
            {
                int selectedRow = matrix.GetNextSelectedRow();
                string itemCode = dbSource.GetValue("ItemCode", selectedRow - 1);
                if (!int.TryParse(dbSource.GetValue("LineNum", selectedRow - 1), out lineNum))
                    lineNum = -1;
                return itemCode;
            }
            finally
            {
                Memory.ReleaseComObject(dbSource, 
                    dbSources, 
                    sources, 
                    matrix, 
                    item,
                    items);
            }
        }
        /// <summary>
        /// Skipped while IsChangingRevision is set, so values written by FillRevisionColumns do not
        /// start another fill. Otherwise it fills only when the U_Revision column is visible.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!IsChangingRevision)
            {
                if (itemEvent.CurrentForm.Items.Item("3").Specific.Columns.Item("U_Revision").Visible)
                {
                    FillRevisionColumns(itemEvent);
                }
            }
            base.OnValidateAfter(FormUID, ref itemEvent);

        }

        /// <summary>
        /// Set per row while FillRevisionColumns writes revision cells, and reset in a finally
        /// block.
        /// </summary>
        private bool IsChangingRevision { get; set; }

        /// <summary>
        /// Applies the same licence split as item 44 to combo 234000003, but the custom form opens
        /// only when PopUpIndicator is 0. With a permitted licence and any other index, nothing is
        /// cancelled and SAP proceeds.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "234000003")
            {
                string licence = CylaLia.Core.Licencing.PermissionsManager.ReturnUserLicence();
                if (licence != "None" && ((licence == "CT_LimitedCrm") || (licence == "CT_LimitedFinancial") || (licence == "CT_LimitedLogistics") || (licence == "CT_Professional")))
                {
                    if (itemEvent.PopUpIndicator == 0)
                    {
                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                    }
                }
                else
                {
                    SetBubbleEvent(true);
                    new Task(MakeSapWindowVisible).Start();
                }
            }
        }
        /// <summary>
        /// Writes revision code and description into matrix 3 rows that hold mark or quantity data
        /// but lack revision values, keeping the form frozen during the loop.
        /// </summary>
        private void FillRevisionColumns(PItemEvent itemEvent)
        {
            var sboForm = itemEvent.CurrentForm;
            // Works only while this form is the selected one.
            if (!sboForm.Selected) return;
            var sources = sboForm.DataSources;
            var dbSources = sources.DBDataSources;
            var dbSource = dbSources.Item("SBDR");
            var items = sboForm.Items;
            var item = items.Item("3");
            var matrix = item.Specific as Matrix;
            var columns = matrix.Columns;
            var selectedItemsItem = items.Item("43");
            var selectedItemsMatrix = selectedItemsItem.Specific as Matrix;

            try
            {
                sboForm.Freeze(true);
                for (int i = 1; i <= matrix.RowCount; i++)
                {
                    var cellMark = columns.Item("1").Cells.Item(i);
                    var columnMark = cellMark.Specific as EditText;
                    var cellOpenQty = columns.Item("54").Cells.Item(i);
                    var columnOpenQty = cellOpenQty.Specific as EditText;
                    var cellSelectedQty = columns.Item("53").Cells.Item(i);
                    var columnSelectedQty = cellSelectedQty.Specific as EditText;
                    var cellRevision = columns.Item("U_Revision").Cells.Item(i);
                    var columnRevision = cellRevision.Specific as EditText;
                    var cellRevisionDescription = columns.Item("U_RevisionDesc").Cells.Item(i);
                    var columnRevisionDescription = cellRevisionDescription.Specific as EditText;
                    try
                    {
                        // Rows that already have both revision values are left alone, and rows
                        // with columns 1, 54 and 53 all empty are treated as blank and skipped.
                        if (!string.IsNullOrEmpty(columnRevision.Value) && !string.IsNullOrEmpty(columnRevisionDescription.Value))
                            continue;
                        if (string.IsNullOrEmpty(columnMark.Value) && string.IsNullOrEmpty(columnOpenQty.Value) && string.IsNullOrEmpty(columnSelectedQty.Value))
                            continue;
                        IsChangingRevision = true;
                        try
                        {
                            // The lookup uses the selected row of matrix 43, not row i, so every
                            // row filled in one pass receives the revision of the same
                            // BatchGenerateItem.
                            int selectedRowInParentMatrix = selectedItemsMatrix.GetNextSelectedRow();
                            string itemCode = dbSource.GetValue("ItemCode", selectedRowInParentMatrix - 1).Trim();
                            int docLine = Convert.ToInt32(dbSource.GetValue("LineNum", selectedRowInParentMatrix - 1).Trim());
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                var data = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>;
                                if (data != null)
                                {
                                    var selectedItem = data.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == docLine);
                                    if (selectedItem != null)
                                    {
                                        // Cell focus is read before the writes and set back
                                        // afterwards; if the write fails, the error is swallowed
                                        // and the loop moves on.
                                        var cellPosition = matrix.GetCellFocus();
                                        try
                                        {
                                            columnRevision.Value = selectedItem.Revision;
                                            columnRevisionDescription.Value = selectedItem.RevisionDscRiption;
                                            matrix.SetCellFocus(cellPosition.rowIndex, cellPosition.ColumnIndex);
                                            // A continue inside try/finally still runs both
                                            // finally blocks, which clears the flag and releases
                                            // this row's COM objects.
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                        }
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
                        // The per-row cell and EditText wrappers are released on every iteration,
                        // whatever path the row took.
                        Memory.ReleaseComObject(columnRevisionDescription,
                            cellRevisionDescription,
                            columnRevision,
                            cellRevision,
                            columnSelectedQty,
                            cellSelectedQty,
                            columnOpenQty,
                            cellOpenQty,
                            columnMark,
                            cellMark);
                    }
                }
            }
            finally
            {
                // The outer COM objects are released and the freeze is lifted even if the loop
                // throws, so the form is not left frozen.
                Memory.ReleaseComObject(selectedItemsMatrix,
                    selectedItemsItem,
                    columns,
                    matrix,
                    item,
                    items,
                    dbSource,
                    dbSources,
                    sources
                    );
                sboForm.Freeze(false);
            }
        }
    }
}
