/*
 * Handles UI events of SAP form type 41 and, depending on the user's licence, either opens a
 * custom batch generation form or lets the standard batch creation proceed. On load the form gets
 * a "ChildUID" user data source and a batch list, taken from the batch generator menu handler and
 * stored under the form's UID as "BatchData". OpenBatchCreator looks up the selected document line
 * in that list, computes the remaining quantity, opens the child form and records its UID, so that
 * close and activate events send focus back to the child. Button 36 and the combo entry added on
 * load share one licence check, and static flags carry the chosen path and parent form between the
 * before and after events. Validation fills empty revision cells from the same batch data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches;
using SAPbouiCOM;
using DB_BatchGenerateMenuEventHandler = CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [EnableEvent("41")]
    internal partial class BachSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Static fields are shared by every open instance of form 41, so a flag set by one form's
        /// event stays visible to the next event from any form until it is reset. This flag is set
        /// by combo entry 2 and consumed by entry 0, which then falls through to base handling
        /// instead of opening the custom creator.
        /// </summary>
        private static bool IsOpenStandardSAPMechanism = false;
        /// <summary>
        /// Set whenever the path is handed to the generate-batches flow rather than the custom
        /// creator, and cleared after button 36 has been processed.
        /// </summary>
        private static bool OpenGenerateBatches = false;
        private static string ParentFormUID = "";
        private static string ParentFormType = "";
        /// <summary>
        /// Holds the LineNum of the document line selected in matrix 35 when combo entry 2 is
        /// chosen.
        /// </summary>
        private static int SelectedDocLineNum = 0;
        /// <summary>
        /// Guards against re-entry: while FillRevisionColumns writes revision cells,
        /// OnValidateAfter skips its own fill.
        /// </summary>
        private static bool IsChangingRevision = false;

        /// <summary>
        /// Keeps the form open while a child form is recorded in ChildUID, and brings that child to
        /// the front instead.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // BUBBLE EVENT - CLOSING MESSAGE
                string ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(ChildUID))
                {
                    // Select runs before the bubble flag is cleared, so if it throws, the empty
                    // catch leaves bubbling untouched and the close goes ahead.
                    ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                // NO ACTION NEEDED
            }
        }

        /// <summary>
        /// Each time this form is activated while a child is recorded, focus is handed back to the
        /// child, so the child stays in front of its parent.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(ChildUID))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                }
            }
            catch
            {
                // NO ACTION NEEDED
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // UDF's EEDITS
                if (!IsChangingRevision)
                {
                    // The fill runs only when the U_Revision column of matrix 3 is visible;
                    // otherwise there is nothing to show.
                    if (itemEvent.CurrentForm.Items.Item("3").Specific.Columns.Item("U_Revision").Visible)
                    {
                        FillRevisionColumns(itemEvent);
                    }
                }

                // ENDS HERE
                base.OnValidateAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ADDING USER DATASOURCE
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);

                // Fill Data.
                FormDataHolder.SetResource(FormUID, "BatchData", DB_BatchGenerateMenuEventHandler.OnOpenBatchSelectorData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ADDING THE PARENT.
                if (!string.IsNullOrEmpty(ParentFormUID2))
                {
                    // Clears the value once it has been seen, so only this load records the form
                    // as batchesFormAuto.
                    ParentFormUID2 = "";
                    DB_BatchGenerateMenuEventHandler.batchesFormAuto = itemEvent.CurrentForm;
                }

                //ADDING NEW SPECIFIC BEHAVIOUR
                var comboItem = itemEvent.CurrentForm.Items.Item("234000002");
                // Adds one extra entry to combo 234000002, labelled with a translated text,
                // alongside the entries the form already has.
                comboItem.Specific.ValidValues.Add(StandardSAPOptionInCombo, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_StandardSapBatchCreation"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // For these four licence values, or in trial mode, the event is blocked and the
                // custom creator opens instead. For any other licence the flags record the parent
                // form and SAP's own handling continues.
                if (itemEvent.ItemUID == "36")
                {
                    string licence = Core.Licencing.PermissionsManager.ReturnUserLicence();
                    if (licence == "CT_Professional"
                        || licence == "CT_LimitedCrm"
                        || licence == "CT_LimitedLogistics"
                        || licence == "CT_LimitedFinancial"
                        || Core.Licencing.PermissionsManager.TrialMode)
                    {
                        OpenBatchCreator(itemEvent);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        // OPEN GENERATE BATCHES FORM
                        OpenGenerateBatches = true;
                        ParentFormUID = itemEvent.FormUID;
                        ParentFormType = "41";
                        SetBubbleEvent(true);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var itemUid = itemEvent.ItemUID;
                switch (itemUid)
                {
                    case "36":
                        // Resets the shared flags set in the before event, so a later event does
                        // not take them as a pending request.
                        OpenGenerateBatches = false;
                        ParentFormUID = string.Empty;
                        ParentFormType = string.Empty;
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Option of revisions handling in column
        /// </summary>
        /// <param name="itemEvent"></param>
        private void FillRevisionColumns(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            DataSource dataSource = oForm.DataSources;
            DBDataSources dbDataSources = dataSource.DBDataSources;
            DBDataSource dbDataSource = dbDataSources.Item("SBDR");
            Items items = oForm.Items;
            Item oItem = itemEvent.CurrentForm.Items.Item("3");
            Matrix matrix = oItem.Specific;
            Columns columns = matrix.Columns;
            Item oItemGrid = items.Item("35");
            Matrix grid = oItemGrid.Specific;
            try
            {
                // Freezing suppresses redraw while many cells are written; the outer finally
                // always unfreezes, even if a row throws.
                oForm.Freeze(true);
                for (int index = 1; index <= matrix.RowCount; index++)
                {
                    Cell cell = columns.Item("2").Cells.Item(index);
                    EditText edtProd = cell.Specific;
                    Cell cellRev = columns.Item("U_Revision").Cells.Item(index);
                    EditText edtRev = cellRev.Specific;
                    Cell cellRevDescr = columns.Item("U_RevisionDesc").Cells.Item(index);
                    EditText edtRevDescr = cellRevDescr.Specific;
                    var prodCode = "";
                    if (edtProd != null && edtProd.Active && edtProd.Value != null && !string.IsNullOrEmpty(edtProd.Value))
                    {
                        prodCode = edtProd.Value;
                    }
                    try
                    {
                        if (!string.IsNullOrEmpty(prodCode) && string.IsNullOrEmpty(edtRev.Value) &&
                            string.IsNullOrEmpty(edtRevDescr.Value))
                        {
                            IsChangingRevision = true;
                            // GetNextSelectedRow returns a 1-based matrix row, while GetValue on
                            // SBDR takes a 0-based offset, so selected row 3 reads offset 2.
                            int rowNrForSelected = grid.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                            var itemCode = dbDataSource.GetValue("ItemCode", (rowNrForSelected - 1)).Trim();
                            var lineNum = Convert.ToInt32(dbDataSource.GetValue("LineNum", (rowNrForSelected - 1)).Trim());
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // TAKE THE DATA FROM RESOURCE.
                                List<DB_BatchGenerateMenuEventHandler.BatchGenerateItem> resourceData = (List<DB_BatchGenerateMenuEventHandler.BatchGenerateItem>)FormDataHolder.GetResource(itemEvent.FormUID, "BatchData");
                                if (resourceData != null)
                                {
                                    // The match needs both the item code and the document line, so
                                    // the same item on two lines keeps two separate revisions.
                                    DB_BatchGenerateMenuEventHandler.BatchGenerateItem data = resourceData.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
                                    if (data != null)
                                    {
                                        // Writing a cell can move the focus, so the starting cell
                                        // is saved and focus is returned to it after the write. A
                                        // failed write is ignored so the other rows still get
                                        // filled.
                                        CellPosition startedPosition = matrix.GetCellFocus();
                                        try
                                        {
                                            edtRev.Value = data.Revision;
                                            edtRevDescr.Value = data.RevisionDscRiption;
                                            matrix.SetCellFocus(startedPosition.rowIndex, startedPosition.ColumnIndex);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Resetting the flag in finally ensures a failed row cannot leave
                        // validation turned off for every later event.
                        IsChangingRevision = false;
                        // The COM wrappers for each row are released inside the loop, so they do
                        // not pile up over a long matrix.
                        Memory.ReleaseComObject(edtRevDescr, cellRevDescr, edtRev, cellRev, edtProd, cell);
                    }
                }
            }

            finally
            {
                Memory.ReleaseComObject(grid, oItemGrid, columns, matrix, oItem, items, dbDataSource, dbDataSources, dataSource);
                oForm.Freeze(false);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnComboSelectAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnComboSelectBefore(FormUID, ref itemEvent);
                // Acts only on the combo to which OnFormLoadAfter added its entry. PopUpIndicator
                // is the index of the chosen entry.
                if (itemEvent.ItemUID == "234000002")
                {
                    // Licences are reloaded before the check, so a change takes effect without
                    // reopening the form.
                    Core.Licencing.PermissionsManager.LoadUserLicences();
                    string licence = Core.Licencing.PermissionsManager.ReturnUserLicence();
                    switch (itemEvent.PopUpIndicator)
                    {
                        case 0: // ProcessForce

                            // This is true only when entry 2 has just made a programmatic
                            // selection of index 0. In that case the flag is consumed and base
                            // handling runs in place of the custom creator.
                            if (IsOpenStandardSAPMechanism)
                            {
                                IsOpenStandardSAPMechanism = false;
                                base.OnComboSelectBefore(FormUID, ref itemEvent);
                            }
                            else
                            {
                                if (licence == "CT_Professional"
                                    || licence == "CT_LimitedCrm"
                                    || licence == "CT_LimitedLogistics"
                                    || licence == "CT_LimitedFinancial"
                                    || Core.Licencing.PermissionsManager.TrialMode)
                                {
                                    OpenBatchCreator(itemEvent);
                                    SetBubbleEvent(false);
                                }
                                else
                                {
                                    // OPEN GENERATE BATCHES FORM
                                    OpenGenerateBatches = true;
                                    ParentFormUID = itemEvent.FormUID;
                                    ParentFormType = "41";
                                }
                            }

                            break;

                        // Entry 1 only sets the flags naming this form as parent. It opens nothing
                        // here and keeps bubbling as it is.
                        case 1:
                            // SHOW GENERATE BATCHES FORM
                            OpenGenerateBatches = true;
                            ParentFormUID = itemEvent.FormUID;
                            ParentFormType = "41";
                            break;

                        case 2:
                            Items items = itemEvent.CurrentForm.Items;
                            Item comboItem = items.Item("234000002");
                            ComboBox comboBox = comboItem.Specific;
                            DataSource dataSource = itemEvent.CurrentForm.DataSources;
                            DBDataSources dbDataSourcess = dataSource.DBDataSources;
                            DBDataSource dbDataSource = dbDataSourcess.Item("SBDR");
                            Item item = items.Item("35");
                            Matrix matrix = item.Specific;
                            try
                            {
                                ParentFormUID = itemEvent.FormUID;
                                ParentFormType = "41";
                                int rowNrForSelected = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                                // The same 1-based to 0-based shift as elsewhere: selected row 5
                                // reads SBDR offset 4.
                                SelectedDocLineNum = Convert.ToInt32(dbDataSource.GetValue("LineNum", (rowNrForSelected - 1)).Trim());

                                OpenGenerateBatches = true;
                                IsOpenStandardSAPMechanism = true;
                                // The index-0 selection is made in code after
                                // IsOpenStandardSAPMechanism is set, so entry 0 takes its base
                                // path rather than opening the custom creator.
                                comboBox.Select(0, BoSearchKey.psk_Index);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(matrix, item, dbDataSource, dbDataSourcess, dataSource, comboBox, comboItem, items);
                            }
                            break;

                        default:
                            base.OnComboSelectBefore(FormUID, ref itemEvent);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Restricts this handler to form type 41, matching the EnableEvent attribute on
                // the class.
                return itemEvent.FormType == 41;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the selected line of matrix 35 from SBDR and sets the batch data's Quantity to
        /// planned minus consumed. It then passes the data, warehouse and parent UID through
        /// GenerateBatchesForm's static members before loading the child form, so those members
        /// must be assigned first.
        /// </summary>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            var dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            Matrix matrix = itemEvent.CurrentForm.Items.Item("35").Specific as Matrix;
            int rowNrForSelected = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            int lineNum = Convert.ToInt32(dbDataSource.GetValue("LineNum", (rowNrForSelected - 1)).Trim());
            string itemCode = dbDataSource.GetValue("ItemCode", (rowNrForSelected - 1)).Trim();
            string whsCode = dbDataSource.GetValue("WhseCode", (rowNrForSelected - 1)).Trim();

            double itemPlannedQuantity = -1;
            // The company setting DspBUoM from OADM picks the quantity column: "0" reads DocUoMQty
            // and "1" reads DocQuan. Any other value leaves the planned quantity at -1.
            string prefUom = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OADM", "DspBUoM");
            if (prefUom == "0")
            {
                itemPlannedQuantity = Double.Parse(dbDataSource.GetValue("DocUoMQty", (rowNrForSelected - 1)).Trim(), CultureInfo.InvariantCulture);
            }
            else if (prefUom == "1")
            {
                itemPlannedQuantity = Double.Parse(dbDataSource.GetValue("DocQuan", (rowNrForSelected - 1)).Trim(), CultureInfo.InvariantCulture);
            }
            // Column 38 holds the quantity already used. Both values are parsed with the invariant
            // culture, so they must use '.' as the decimal separator.
            double quantityConsumed = Double.Parse(matrix.GetCellSpecific("38", rowNrForSelected).Value, CultureInfo.InvariantCulture);

            //TAKE THE DATA FROM RESOURCE.
            DB_BatchGenerateMenuEventHandler.BatchGenerateItem resourceItem = ((List<DB_BatchGenerateMenuEventHandler.BatchGenerateItem>)FormDataHolder.GetResource(itemEvent.FormUID, "BatchData")).FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == lineNum);
            if (resourceItem != null)
            {
                // The quantity still to generate is planned minus consumed: planned 10 and
                // consumed 4 give 6.
                resourceItem.Quantity = itemPlannedQuantity - quantityConsumed;

                GenerateBatchesForm.Data = resourceItem;
                GenerateBatchesForm.ParentFormType = GenerateBatchesForm.ParentType.SAP;
                GenerateBatchesForm.Whs = whsCode;
                GenerateBatchesForm.ParentFormUID = itemEvent.FormUID;
                SAPbouiCOM.Form _currentBatchForm = FormDispatcher.Dispatch("DORBEFEN_BatchGenSP").LoadForm();
                // Recording the child UID here is what makes OnFormCloseBefore and
                // OnFormActivateAfter keep focus on the new form.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = _currentBatchForm.UniqueID;
            }
        }
    }
}
