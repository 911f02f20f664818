/*
 * Handles events on the SAP Business One form of type 41, which has a header matrix "43" backed by
 * the SBDR data source and a serial matrix "3" with revision columns. When the form loads, the
 * batch data list is stored under the form's UID, and a revision choose-from-list is added to
 * matrix "3". Validation fills blank revision cells in matrix "3" from the batch data list. For
 * users with one of four licences, pressing item "44" or using combo "234000003" opens a custom
 * serial generator instead of SAP's own action. The generator's UID is kept in the "ChildUID" user
 * data source, so closing or activating this form brings the generator forward instead.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials;
using System.Globalization;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.Licencing;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [EnableEvent("21")]
    internal class SerialsSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// While a generator UID is recorded, the close is cancelled and the generator is selected
        /// instead. If selecting throws, the exception is swallowed before SetBubbleEvent(false)
        /// runs, so the close goes ahead.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!String.IsNullOrEmpty(ChildUID))
                {
                    ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
            }
        }
        /// <summary>
        /// Here the event is cancelled before the generator is selected, so it stays cancelled even
        /// if selecting the generator throws.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!String.IsNullOrEmpty(ChildUID))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                }
            }
            catch (Exception exception)
            {
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Other handlers read "ChildUID", so it must be created here, before the form finishes
            // loading.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            // The list is captured from the static field at open time and stored under this
            // FormUID. OpenBatchCreator and FillRevisionColumns later read it back under the same
            // key.
            FormDataHolder.SetResource(FormUID, "BatchData", BatchGenerateHandling.BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // The revision list is narrowed to the item code of the selected row in matrix "43".
            // The line number output is not used here.
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                int lineNum;
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, GetSelectedItemCode(form, out lineNum));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // Only the first selected object's code and description are written, into the row the
            // event came from.
            if (cflEvent != null && cflEvent?.SelectedObjects != null && cflEvent?.SelectedObjects.Rows.Count > 0 && cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;

                ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormType == 41;
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only users holding one of the four listed licences get the custom generator, and
            // SAP's own action is cancelled for them. For every other licence, the event bubbles
            // and MakeSapWindowVisible runs in the background.
            if (itemEvent.ItemUID == "44")
            {
                string license = PermissionsManager.ReturnUserLicence();
                if (!(license == "None") && (license == "CT_LimitedCrm" || license == "CT_LimitedFinancial" || license == "CT_LimitedLogistics" || license == "CT_Professional"))
                {
                    OpenBatchCreator(itemEvent);
                    SetBubbleEvent(false);
                }
                else
                {
                    SetBubbleEvent(true);
                    // The task runs after this handler returns. Its 500 ms sleep lets SAP react to
                    // the bubbled event before the active form is moved.
                    new Task(MakeSapWindowVisible).Start();
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Skipped while FillRevisionColumns is writing cells, so its own writes do not start
            // another fill. Also skipped when the revision column is hidden.
            if (!IsChangingRevision && ((Matrix)itemEvent.CurrentForm.Items.Item("3").Specific).Columns.Item("U_Revision").Visible)
                FillRevisionColumns(itemEvent);

            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "234000003")
            {
                string license = PermissionsManager.ReturnUserLicence();
                if (license != "None" && (license == "CT_LimitedCrm" || license == "CT_LimitedFinancial" || license == "CT_LimitedLogistics" || license == "CT_Professional"))
                {
                    // The generator opens only when PopUpIndicator is 0. With other values, the
                    // event is left to bubble unchanged.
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
        /// Acts on whatever form is active after the delay, placing it at left 300 and top 10 and
        /// setting both visibility properties.
        /// </summary>
        private void MakeSapWindowVisible()
        {
            Thread.Sleep(500);
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            form.Left = 300;
            form.Top = 10;
            form.VisibleEx = true;
            form.Visible = true;

        }

        /// <summary>
        /// Matrix rows are 1-based and data source offsets are 0-based, hence selectedRow - 1. For
        /// example, selecting row 2 reads SBDR record 1.
        /// </summary>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            DBDataSource GenTable = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            Matrix matrix = itemEvent.CurrentForm.Items.Item("43").Specific as Matrix;
            int selectedRow = matrix.GetNextSelectedRow();
            int lineNum = System.Convert.ToInt32(GenTable.GetValue("LineNum", selectedRow - 1).Trim());
            string itemCode = GenTable.GetValue("ItemCode", selectedRow - 1).Trim();
            string whs = GenTable.GetValue("WhseCode", selectedRow - 1).Trim();
            // Both values are parsed with the invariant culture, so a decimal point is expected.
            // Example: DocQuan 10 and column "36" showing 4 gives item.Quantity 6.
            double quantity = double.Parse(GenTable.GetValue("DocQuan", selectedRow - 1).Trim(), CultureInfo.InvariantCulture);
            double serialsquantity = double.Parse((matrix.GetCellSpecific("36", selectedRow)).Value, CultureInfo.InvariantCulture);

            var Data = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>;

            // A batch entry matches only when both the item code and the document line match the
            // selected row.
            var item = Data.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
            if (item != null)
            {
                item.Quantity = quantity - serialsquantity;
                // The generator form receives its input through these static fields, so they must
                // be set before Dispatch loads it.
                GenerateSerialsForm.Data = item;
                GenerateSerialsForm.ParentFormType = GenerateSerialsForm.ParentType.SAP;
                GenerateSerialsForm.Whs = whs;
                GenerateSerialsForm.ParentFormUID = itemEvent.FormUID;

                var form = FormDispatcher.Dispatch("DORBEFEN_SerGenSP").LoadForm(null);
                // Recording the UID links the generator to this form for the close and activate
                // handlers.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = form.UniqueID;
            }
        }

        /// <summary>
        /// Returns the untrimmed item code of the selected header row and sets lineNum to -1 when
        /// the LineNum value does not parse. Intermediate COM objects are released in the finally
        /// block, even when a read throws, but the form itself stays owned by the caller.
        /// </summary>
        private string GetSelectedItemCode(SAPbouiCOM.Form form, out int lineNum)
        {
            var formItems = form.Items;
            var matrixItem = formItems.Item("43");
            var matrix = matrixItem.Specific as Matrix;
            var formDataSources = form.DataSources;
            var formDBDataSources = formDataSources.DBDataSources;
            var genTable = formDBDataSources.Item("SBDR");

            try
            {
                var lastSelectedRow = matrix.GetNextSelectedRow();
                var itemCode = genTable.GetValue("ItemCode", lastSelectedRow - 1);
                if (!int.TryParse(genTable.GetValue("LineNum", lastSelectedRow - 1), out lineNum))
                    lineNum = -1;
                return itemCode;
            }
            finally
            {
                Memory.ReleaseComObject(genTable, formDBDataSources, formDataSources, matrix, matrixItem, formItems);
            }
        }

        /// <summary>
        /// Only runs for the selected (active) form. For each serial row that has some number but
        /// lacks a revision code or description, it writes the revision from the batch entry
        /// matching the header's selected row.
        /// </summary>
        private void FillRevisionColumns(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (!form.Selected) return;

            var formDataSources = form.DataSources;
            var formDBDataSources = formDataSources.DBDataSources;
            var genTable = formDBDataSources.Item("SBDR");
            var formItems = form.Items;

            var matrixItem = formItems.Item("3");
            var matrix = matrixItem.Specific as Matrix;
            var matrixColumns = matrix.Columns;

            var matrixHeaderItem = formItems.Item("43");
            var matrixHeader = matrixHeaderItem.Specific as Matrix;

            try
            {
                // Freezing stops redraws during the row loop. The outer finally unfreezes only
                // after the COM objects are released.
                form.Freeze(true);

                for (int i = 1; i <= matrix.RowCount; i++)
                {
                    // Columns "1", "54" and "53" are checked together; any one non-empty value
                    // marks the row as holding serial data.
                    var numberAtSerialCell = matrixColumns.Item("1").Cells.Item(i);
                    var numberAtSerial = numberAtSerialCell.Specific as EditText;

                    var systemNumberAtSerialCell = matrixColumns.Item("54").Cells.Item(i);
                    var systemNumberAtSerial = systemNumberAtSerialCell.Specific as EditText;

                    var distNumberCell = matrixColumns.Item("53").Cells.Item(i);
                    var distNumber = distNumberCell.Specific as EditText;

                    var revisionCodeCell = matrixColumns.Item("U_Revision").Cells.Item(i);
                    var revisionCode = revisionCodeCell.Specific as EditText;

                    var revisionCodeDescCell = matrixColumns.Item("U_RevisionDesc").Cells.Item(i);
                    var revisionCodeDesc = revisionCodeDescCell.Specific as EditText;

                    try
                    {
                        
                        var hasRevisions = !String.IsNullOrEmpty(revisionCode.Value) && !String.IsNullOrEmpty(revisionCodeDesc.Value);
                        var hasData = !String.IsNullOrEmpty(numberAtSerial.Value) || !String.IsNullOrEmpty(systemNumberAtSerial.Value) || !String.IsNullOrEmpty(distNumber.Value);
                        // A row with a code but an empty description is still refilled. Rows with
                        // no serial number in any of the three columns are left alone.
                        if (hasRevisions || !hasData)
                            continue;

                        try
                        {
                            IsChangingRevision = true;

                            // The header's selected row is read again for every row that needs
                            // filling, so all filled rows take the same revision.
                            var selectedRow = matrixHeader.GetNextSelectedRow();
                            var itemCode = genTable.GetValue("ItemCode", selectedRow - 1).Trim();
                            var lineNum = System.Convert.ToInt32(genTable.GetValue("LineNum", selectedRow - 1).Trim());
                            if (!String.IsNullOrEmpty(itemCode))
                            {
                                var Data = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>;
                                if (Data != null)
                                {
                                    var item = Data.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
                                    if (item != null)
                                    {
                                        // The focused cell is captured before writing and set back
                                        // afterwards, so the user's position is restored. If a
                                        // write or the restore throws, the row is skipped, and
                                        // both finally blocks still run.
                                        var iniCellPosition = matrix.GetCellFocus();
                                        try
                                        {
                                            revisionCode.Value = item.Revision;
                                            revisionCodeDesc.Value = item.RevisionDscRiption;

                                            matrix.SetCellFocus(iniCellPosition.rowIndex, iniCellPosition.ColumnIndex);
                                        }
                                        catch(Exception) { continue; }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Cleared in finally, so a failed lookup or conversion cannot leave
                            // OnValidateAfter permanently disabled.
                            IsChangingRevision = false;
                        }
                    }
                    finally
                    {
                        // Cell objects are released on every pass, including rows skipped by
                        // continue.
                        Memory.ReleaseComObject(revisionCodeDesc, revisionCodeDescCell, revisionCode, revisionCodeCell, distNumber, distNumberCell, systemNumberAtSerial, systemNumberAtSerialCell, numberAtSerial, numberAtSerialCell);
                    }
                }
            }
            finally
            {
                // The form itself is not released because it belongs to the event, and it is
                // unfrozen last.
                Memory.ReleaseComObject(matrixHeader, matrixHeaderItem, matrixColumns, matrix, matrixItem, formItems, genTable, formDBDataSources, formDataSources);
                form.Freeze(false);
            }
        }
    }
}
