using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Service.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches;
using CylaLia.Core.UI.Service.Forms.Templates;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.Core.Translations;
using static CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches.BatchValues;
using CylaLia.Core.Licencing;
using System.Globalization;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [CylaLia.Core.UI.Attributes.EnableEvent("41")]
    partial class BachSelectorEventHandler : ApplicationItemEvent
    {
        #region Fields

        /// <summary>
        /// Set to true by the PopUpIndicator 2 branch of OnComboSelectBefore just before it selects
        /// combo index 0 itself; the next indicator-0 before-select then takes the standard branch,
        /// which resets this to false instead of opening the custom batch creator.
        /// </summary>
        static bool IsOpenStandardSAPMechanism = false;
        /// <summary>
        /// Together with ParentFormUID, ParentFormType and SelectedDocLineNum, these internal
        /// statics are set when the standard batch creation path is taken. OnItemPressedAfter
        /// clears the first three for button "36"; the combo path leaves them set.
        /// </summary>
        internal static bool OpenGenerateBatches = false;
        internal static string ParentFormUID = string.Empty;
        internal static string ParentFormType = string.Empty;
        internal static int SelectedDocLineNum = 0;
        /// <summary>
        /// Re-entry guard for FillRevisionColumns. Writing the revision cells can raise another
        /// validate event on the same matrix, and this flag makes OnValidateAfter skip the revision
        /// fill while a write is in progress.
        /// </summary>
        static bool IsChangingRevision = false;

        #endregion Fields

        #region Methods

        /// <summary>
        /// While a child form opened from this one is recorded in ChildUID, closing is cancelled
        /// and focus moves to the child instead. If the lookup throws, the empty catch lets the
        /// close go ahead as normal.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ChildUID is the user data source added in OnFormLoadBefore and filled by
                // OpenBatchCreator with the unique ID of the form it loads.
                string childUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUid))
                {
                    ConnectionHolder.Application.Forms.Item(childUid).Select();
                    base.SetBubbleEvent(false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same redirect as on close: activating this form while a child is recorded hands focus
        /// straight back to the child. Any failure is swallowed, so activation then proceeds
        /// normally.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string childUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(childUid))
                {
                    base.SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(childUid).Select();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reacts only to a changed value in column "2" of matrix "3", the row whose batch
        /// attributes and revision are filled here.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ColUID == "2" && itemEvent.ItemUID == "3")
                {
                    // A per-form resource keyed "GenerateBatchesGuard_" plus the form UID, with
                    // the key "Generating", suppresses all filling while it holds true.
                    var guardResource = FormDataHolder.GetResource("GenerateBatchesGuard_" + FormUID, "Generating");
                    if (guardResource != null && guardResource == true)
                    {
                        return;
                    }

                    // The attribute defaults go in first. The revision cells are filled
                    // afterwards, and only when the U_Revision column is visible and no revision
                    // write is already under way.
                    FillBatchSettings(itemEvent.CurrentForm, itemEvent.Row);
                    if (IsChangingRevision == false)
                    {
                        if (((SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("3").Specific).Columns.Item("U_Revision").Visible == true)
                        {
                            FillRevisionColumns(itemEvent);
                        }
                    }
                }
            }
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Runs before the form loads, so ChildUID exists before any later handler reads or writes
        /// it. BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData is stored under this form's
        /// UID as "BatchData", and FillRevisionColumns and OpenBatchCreator look up their line data
        /// there.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 120);
            FormDataHolder.SetResource(FormUID, "BatchData", BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When ParentFormUID2 holds a value, it is cleared and the newly loaded form is handed
            // to BatchGeneratorMenuEventHandler.batchesFormAuto. This happens once per set value.
            if (!string.IsNullOrEmpty(ParentFormUID2))
            {
                ParentFormUID2 = "";
                BatchGeneratorMenuEventHandler.batchesFormAuto = itemEvent.CurrentForm;
            }

            // Adds one extra entry to combo "234000002", keyed by StandardSAPOptionInCombo and
            // labelled with a translated text. OnComboSelectBefore later branches on that combo's
            // PopUpIndicator.
            var combo = itemEvent.CurrentForm.Items.Item("234000002");
            ((SAPbouiCOM.ComboBox)combo.Specific).ValidValues.Add(StandardSAPOptionInCombo, Translation.GetTranslatedMessage("DORBEFEN_StandardSapBatchCreation"));
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Button "36": the same licence test as the combo's indicator-0 branch decides between
            // the add-on's batch creator and standard processing.
            if (itemEvent.ItemUID == "36")
            {
                var licence = PermissionsManager.ReturnUserLicence();

                // With one of the four listed licences, or in trial mode, the custom creator opens
                // and bubbling is cancelled, so the standard action does not also run.
                if (licence == "CT_LimitedCrm" || licence == "CT_LimitedFinancial" || licence == "CT_LimitedLogistics" || licence == "CT_Professional" || PermissionsManager.TrialMode)
                {
                    OpenBatchCreator(itemEvent);
                    base.SetBubbleEvent(false);
                }
                else
                {
                    // Otherwise the press bubbles on to standard handling with the static flags
                    // raised. OnItemPressedAfter clears them again, so for this button they are
                    // set only between the before and after events of one press.
                    OpenGenerateBatches = true;
                    ParentFormUID = itemEvent.FormUID;
                    ParentFormType = "41";

                    base.SetBubbleEvent(true);
                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "36")
            {
                OpenGenerateBatches = false;
                ParentFormUID = string.Empty;
                ParentFormType = string.Empty;
            }
        }

        /// <summary>
        /// Fills revision columns
        /// </summary>
        /// <param name="itemEvent"></param>
        private void FillRevisionColumns(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            if (form.Selected)
            {
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.DBDataSources dbds = ds.DBDataSources;
                SAPbouiCOM.DBDataSource dbs1 = dbds.Item("SBDR");

                SAPbouiCOM.Items items = form.Items;

                SAPbouiCOM.Item item = items.Item("3");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Columns columns = matrix.Columns;

                SAPbouiCOM.Item itemBatchessItem = items.Item("35");
                SAPbouiCOM.Matrix matrix35 = itemBatchessItem.Specific as SAPbouiCOM.Matrix;

                try
                {
                    int selectedRow = itemEvent.Row;
                    // Row indexes of the matrix are 1-based, so a row of 0 or one past RowCount
                    // does nothing.
                    if (selectedRow > 0 && selectedRow <= matrix.RowCount)
                    {
                        SAPbouiCOM.Cell itemCodeColumn = columns.Item("2").Cells.Item(selectedRow);
                        SAPbouiCOM.EditText itemCodeText = itemCodeColumn.Specific as SAPbouiCOM.EditText;

                        SAPbouiCOM.Cell revisionColumn = columns.Item("U_Revision").Cells.Item(selectedRow);
                        SAPbouiCOM.EditText revisionText = revisionColumn.Specific as SAPbouiCOM.EditText;

                        SAPbouiCOM.Cell revisionDescriptionColumn = columns.Item("U_RevisionDesc").Cells.Item(selectedRow);
                        SAPbouiCOM.EditText revisionDescriptionText = revisionDescriptionColumn.Specific as SAPbouiCOM.EditText;

                        string itemCode = "";
                        if (itemCodeText != null && itemCodeText.Value != null && !string.IsNullOrEmpty(itemCodeText.Value))
                        {
                            itemCode = itemCodeText.Value;
                        }

                        try
                        {
                            if (!string.IsNullOrEmpty(itemCode) && string.IsNullOrEmpty(revisionText.Value) && string.IsNullOrEmpty(revisionDescriptionText.Value))
                            {
                                IsChangingRevision = true;
                                try
                                {
                                    // The source line is the first selected row of matrix "35",
                                    // not the edited row. Its data comes from DB data source
                                    // "SBDR" at 0-based offset row-1, so selected row 3 reads
                                    // offset 2.
                                    int nextSelectedRow = matrix35.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                                    var itemCodeFromDBDataSources = dbs1.GetValue("ItemCode", nextSelectedRow - 1).Trim();
                                    // LineNum together with ItemCode identifies the matching
                                    // BatchGenerateItem. This distinguishes two document lines
                                    // that carry the same item.
                                    var docLineNum = Convert.ToInt32(dbs1.GetValue("LineNum", nextSelectedRow - 1).Trim());

                                    if (!string.IsNullOrEmpty(itemCodeFromDBDataSources))
                                    {
                                        var batches = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGenerateItem>;
                                        if (batches != null)
                                        {
                                            // Takes the first entry matching both keys. If none
                                            // matches, the revision cells stay empty.
                                            var batchSingle = batches.FirstOrDefault(p => p.ItemCode == itemCodeFromDBDataSources && p.DocLine == docLineNum);

                                            if (batchSingle != null)
                                            {
                                                // The cell focus is captured before the writes and
                                                // restored after them, so the user's cursor goes
                                                // back to where it was.
                                                SAPbouiCOM.CellPosition cellPosition = matrix.GetCellFocus();

                                                try
                                                {
                                                    revisionText.Value = batchSingle.Revision;
                                                    revisionDescriptionText.Value = batchSingle.RevisionDscRiption;

                                                    matrix.SetCellFocus(cellPosition.rowIndex, cellPosition.ColumnIndex);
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
                                    // Cleared in finally, so a failed lookup cannot leave revision
                                    // filling switched off for later validations.
                                    IsChangingRevision = false;
                                }
                            }
                        }
                        finally
                        {
                            // Each cell and EditText COM wrapper is released in reverse order of
                            // acquisition, whatever happens inside.
                            Memory.ReleaseComObject(new object[] { revisionDescriptionText, revisionDescriptionColumn, revisionText, revisionColumn, itemCodeText, itemCodeColumn });
                        }
                    }

                }
                finally
                {
                    // The matrices, items and data sources are released in the outer finally. They
                    // are also released when the row check fails and nothing was written.
                    Memory.ReleaseComObject(new object[] { matrix35, itemBatchessItem, columns, matrix, item, items, dbs1, dbds, ds });
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Decides, for combo "234000002", how batches are created, based on PopUpIndicator.
        /// Licences are reloaded first, so the test uses current permissions.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);

            if (itemEvent.ItemUID == "234000002")
            {
                PermissionsManager.LoadUserLicences();
                var licence = PermissionsManager.ReturnUserLicence();

                switch (itemEvent.PopUpIndicator)
                {
                    // Indicator 0: normally runs the same licence test as button "36". When
                    // IsOpenStandardSAPMechanism was set by indicator 2, the flag is consumed here
                    // and the standard selection proceeds instead.
                    case 0:
                        if (IsOpenStandardSAPMechanism == false)
                        {

                            if (licence == "CT_LimitedCrm" || licence == "CT_LimitedFinancial" || licence == "CT_LimitedLogistics" || licence == "CT_Professional" || PermissionsManager.TrialMode)
                            {
                                OpenBatchCreator(itemEvent);
                                base.SetBubbleEvent(false);
                            }
                            else
                            {
                                // Without a qualifying licence, only the flags are raised and the
                                // event keeps bubbling to standard handling.
                                OpenGenerateBatches = true;
                                ParentFormUID = itemEvent.FormUID;
                                ParentFormType = "41";
                            }
                        }
                        else
                        {
                            IsOpenStandardSAPMechanism = false;
                            base.OnComboSelectBefore(FormUID, ref itemEvent);
                        }
                        break;
                    // Indicator 1 always takes the standard path and raises the flags, without
                    // checking any licence.
                    case 1:
                        OpenGenerateBatches = true;
                        ParentFormUID = itemEvent.FormUID;
                        ParentFormType = "41";
                        break;
                    // Indicator 2 records the selected document line, then programmatically
                    // selects index 0. If that selection raises a before-select with indicator 0,
                    // the IsOpenStandardSAPMechanism flag set here routes it to the standard
                    // branch.
                    case 2:
                        var items = itemEvent.CurrentForm.Items;
                        var comboItem = items.Item("234000002");
                        var combo = comboItem.Specific as SAPbouiCOM.ComboBox;
                        var dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
                        var batchesGridItem = items.Item("35");
                        var batchesGrid = batchesGridItem.Specific as SAPbouiCOM.Matrix;

                        try
                        {
                            ParentFormUID = itemEvent.FormUID;
                            ParentFormType = "41";
                            int selectedRow = batchesGrid.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                            // Rows of matrix "35" are 1-based and the offsets of "SBDR" are
                            // 0-based, so selected row 1 reads LineNum at offset 0.
                            SelectedDocLineNum = Convert.ToInt32(dataSource.GetValue("LineNum", selectedRow - 1).Trim());
                            OpenGenerateBatches = true;
                            IsOpenStandardSAPMechanism = true;
                            combo.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);


                        }
                        catch (Exception)
                        {
                            // Any failure is rethrown unchanged; the finally still releases the
                            // six COM wrappers.
                            throw;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { batchesGrid, batchesGridItem, dataSource, combo, comboItem, items });
                        }

                        break;
                    // Any other indicator value is passed to the base handler.
                    default:
                        base.OnComboSelectBefore(FormUID, ref itemEvent);
                        break;
                }
            }
        }

        /// <summary>
        /// Restricts this handler to form type 41, the same type named in the EnableEvent attribute
        /// and stored in ParentFormType.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 41;
        }

        /// <summary>
        /// Opens the batch creator
        /// </summary>
        /// <param name="itemEvent">The item event</param>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            #region Getting Quantity

            var dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            var batches = itemEvent.CurrentForm.Items.Item("35").Specific as SAPbouiCOM.Matrix;
            int selectedRow = batches.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            int docLineNum = Convert.ToInt32(dataSource.GetValue("LineNum", selectedRow - 1).Trim());
            var itemCode = dataSource.GetValue("ItemCode", selectedRow - 1).Trim();

            var whs = dataSource.GetValue("WhseCode", selectedRow - 1).Trim();
            var quantity = -1.0;


            // The company setting DspBUoM from OADM picks the quantity field: "0" reads DocUoMQty
            // and "1" reads DocQuan. Any other value leaves quantity at -1.0.
            var orderQuantity = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "DspBUoM");
            switch (orderQuantity)
            {
                case "0":
                    // Parsed with the invariant culture, so the value is read with '.' as the
                    // decimal separator.
                    quantity = double.Parse(dataSource.GetValue("DocUoMQty", selectedRow - 1).Trim(), CultureInfo.InvariantCulture);
                    break;
                case "1":
                    quantity = double.Parse(dataSource.GetValue("DocQuan", selectedRow - 1).Trim(), CultureInfo.InvariantCulture);
                    break;
            }

            // Column "38" of the selected row holds the quantity already assigned to batches. For
            // example, a line quantity of 10 with 4 already assigned leaves 6 for the generator.
            var currentBatchQuantity = Double.Parse(batches.GetCellSpecific("38", selectedRow).Value, CultureInfo.InvariantCulture);

            var batchesData = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGenerateItem>;
            // The match uses the same ItemCode and DocLine keys as FillRevisionColumns. With no
            // matching entry, nothing opens and ChildUID stays unchanged.
            var batch = batchesData.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == docLineNum);
            #endregion
            if (batch != null)
            {
                // This writes the remaining quantity into the shared BatchGenerateItem held in the
                // "BatchData" list, so the stored entry is changed too, not just the form's copy.
                batch.Quantity = quantity - currentBatchQuantity;
                // The static data, parent type, warehouse and parent UID on GenerateBatchesForm
                // are all assigned before the form is dispatched and loaded.
                GenerateBatchesForm.Data = batch;

                GenerateBatchesForm.ParentFormType = GenerateBatchesForm.ParentType.SAP;

                GenerateBatchesForm.Whs = whs;
                GenerateBatchesForm.ParentFormUID = itemEvent.FormUID;

                var form = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_BatchGenSP").LoadForm();

                // Storing the child's unique ID arms the focus redirects in OnFormCloseBefore and
                // OnFormActivateAfter.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = form.UniqueID;
            }
        }

        /// <summary>
        /// Formats dates for the matrix date cells as a four-digit year followed by a two-digit
        /// month and day, with no separators. DateTime.MinValue and MaxValue, meaning no date set,
        /// become an empty string, which leaves the cell blank.
        /// </summary>
        private string GetUIDateString(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue) return string.Empty;

            return date.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Fills default batch attributes into one row of matrix "3" from the batch settings of the
        /// item on the selected line of matrix "35". The form is frozen throughout. Any exception
        /// is shown through ExceptionHandler, and the form is unfrozen in finally on every path.
        /// </summary>
        private void FillBatchSettings(SAPbouiCOM.Form form, int selectedRow)
        {
            try
            {
                form.Freeze(true);
                string itemCode = "";
                var items = form.Items;
                var itemBatchessItem = items.Item("35");
                var matrix35 = itemBatchessItem.Specific as SAPbouiCOM.Matrix;

                var ds = form.DataSources;
                var dbds = ds.DBDataSources;
                var dbs1 = dbds.Item("SBDR");
                try
                {
                    // The first selected row of matrix "35" is mapped to the 0-based offset row-1
                    // of "SBDR" to read its item code.
                    int nextSelectedRow = matrix35.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    itemCode = dbs1.GetValue("ItemCode", nextSelectedRow - 1).Trim();
                }
                finally
                {
                    // These wrappers are released as soon as the item code is read, which is why
                    // the early return below releases only items.
                    Memory.ReleaseComObject(new object[] { dbs1, dbds, ds, matrix35, itemBatchessItem });
                }

                if (string.IsNullOrEmpty(itemCode))
                {
                    Memory.ReleaseComObject(new object[] { items });
                    return;
                }

                var item = items.Item("3");
                var matrix = item.Specific as SAPbouiCOM.Matrix;

                // ObtainColumnInformations maps each field name to its column in matrix "3", so
                // every cell below is fetched by field rather than by a fixed column ID.
                var columnInformation = ObtainColumnInformations(matrix);

                SAPbouiCOM.EditText autoGenerateAttribute = matrix.GetCellSpecific(columnInformation["DistNumber"], selectedRow);
                SAPbouiCOM.ComboBox statusAttribute = matrix.GetCellSpecific(columnInformation["Status"], selectedRow);
                SAPbouiCOM.ComboBox qcStatusAttribute = matrix.GetCellSpecific(columnInformation["U_QCStatus"], selectedRow);
                SAPbouiCOM.EditText warningExpiryDateAttribute = matrix.GetCellSpecific(columnInformation["U_WExDate"], selectedRow);
                SAPbouiCOM.EditText expiryDateAttribute = matrix.GetCellSpecific(columnInformation["ExpDate"], selectedRow);
                SAPbouiCOM.EditText warningConsumeDateAttribute = matrix.GetCellSpecific(columnInformation["U_WCoDate"], selectedRow);
                SAPbouiCOM.EditText consumeDateAttribute = matrix.GetCellSpecific(columnInformation["U_ConsDate"], selectedRow);
                SAPbouiCOM.EditText inspectionDateAttribute = matrix.GetCellSpecific(columnInformation["U_InDate"], selectedRow);
                SAPbouiCOM.EditText lastInspectionDateAttribute = matrix.GetCellSpecific(columnInformation["U_LstInDate"], selectedRow);
                SAPbouiCOM.EditText nextInspectionDateAttribute = matrix.GetCellSpecific(columnInformation["U_NxtInDate"], selectedRow);
                SAPbouiCOM.EditText originAttribute = matrix.GetCellSpecific(columnInformation["U_Origin"], selectedRow);
                SAPbouiCOM.EditText bestBeforeDateAttribute = matrix.GetCellSpecific(columnInformation["U_BestBefDate"], selectedRow);

                // If every attribute cell except DistNumber already has a value, the row is left
                // untouched. A single empty cell causes all the non-excluded attributes to be
                // rewritten from the settings.
                if (!string.IsNullOrEmpty(statusAttribute.Value) && !string.IsNullOrEmpty(qcStatusAttribute.Value) && !string.IsNullOrEmpty(warningExpiryDateAttribute.Value) && !string.IsNullOrEmpty(expiryDateAttribute.Value) && !string.IsNullOrEmpty(warningConsumeDateAttribute.Value) && !string.IsNullOrEmpty(consumeDateAttribute.Value) && !string.IsNullOrEmpty(inspectionDateAttribute.Value) && !string.IsNullOrEmpty(lastInspectionDateAttribute.Value) && !string.IsNullOrEmpty(nextInspectionDateAttribute.Value) && !string.IsNullOrEmpty(originAttribute.Value) && !string.IsNullOrEmpty(bestBeforeDateAttribute.Value))
                {
                    Memory.ReleaseComObject(new object[] { bestBeforeDateAttribute, originAttribute, nextInspectionDateAttribute, lastInspectionDateAttribute, inspectionDateAttribute, consumeDateAttribute, warningConsumeDateAttribute, expiryDateAttribute, warningExpiryDateAttribute, qcStatusAttribute, statusAttribute, autoGenerateAttribute, matrix, item, items });
                    return;
                }

                // Settings are requested for the item code alone, with the other arguments left
                // empty, true or zero.
                var batchSettings =
                  BatchNumberGenerator.GetBatchSettings(
                    "",
                    itemCode,
                    "",
                    true,
                    0,
                    0);

                // Returns the aliases of columns that must not be filled here. Each cell below is
                // compared by its DataBind.Alias against this list, and any match is skipped.
                var unusedColumns = BatchGeneratorMenuEventHandler.FMSColumnInformation(form.TypeEx, "3", columnInformation);

                try
                {


                    if (!unusedColumns.Contains(statusAttribute.DataBind.Alias))
                    {

                        // Each cell is activated before its value is written. Combo cells are
                        // selected by value, so the settings' StatusStr and QCStatusStr must be
                        // existing valid values.
                        statusAttribute.Active = true;
                        statusAttribute.Select(batchSettings.StatusStr, SAPbouiCOM.BoSearchKey.psk_ByValue);
                    }

                    if (!unusedColumns.Contains(qcStatusAttribute.DataBind.Alias))
                    {

                        qcStatusAttribute.Active = true;
                        qcStatusAttribute.Select(batchSettings.QCStatusStr, SAPbouiCOM.BoSearchKey.psk_ByValue);
                    }

                    if (!unusedColumns.Contains(warningExpiryDateAttribute.DataBind.Alias))
                    {

                        warningExpiryDateAttribute.Active = true;
                        warningExpiryDateAttribute.Value = GetUIDateString(batchSettings.WarningExpiryDate);
                    }

                    if (!unusedColumns.Contains(expiryDateAttribute.DataBind.Alias))
                    {

                        expiryDateAttribute.Active = true;
                        expiryDateAttribute.Value = GetUIDateString(batchSettings.ExpiryDate);
                    }

                    if (!unusedColumns.Contains(warningConsumeDateAttribute.DataBind.Alias))
                    {

                        warningConsumeDateAttribute.Active = true;
                        warningConsumeDateAttribute.Value = GetUIDateString(batchSettings.WarningConsumeDate);
                    }

                    if (!unusedColumns.Contains(consumeDateAttribute.DataBind.Alias))
                    {

                        consumeDateAttribute.Active = true;
                        consumeDateAttribute.Value = GetUIDateString(batchSettings.ConsumeDate);
                    }

                    if (!unusedColumns.Contains(inspectionDateAttribute.DataBind.Alias))
                    {

                        inspectionDateAttribute.Active = true;
                        inspectionDateAttribute.Value = GetUIDateString(batchSettings.InspectionDate);
                    }

                    if (!unusedColumns.Contains(lastInspectionDateAttribute.DataBind.Alias))
                    {

                        lastInspectionDateAttribute.Active = true;
                        lastInspectionDateAttribute.Value = GetUIDateString(batchSettings.LastInspectionDate);
                    }

                    if (!unusedColumns.Contains(nextInspectionDateAttribute.DataBind.Alias))
                    {

                        nextInspectionDateAttribute.Active = true;
                        nextInspectionDateAttribute.Value = GetUIDateString(batchSettings.NextInspectionDate);
                    }

                    if (!unusedColumns.Contains(originAttribute.DataBind.Alias))
                    {

                        originAttribute.Active = true;
                        // Origin is copied as plain text. Every other date cell goes through
                        // GetUIDateString.
                        originAttribute.Value = batchSettings.Origin;
                    }

                    if (!unusedColumns.Contains(bestBeforeDateAttribute.DataBind.Alias))
                    {

                        bestBeforeDateAttribute.Active = true;
                        bestBeforeDateAttribute.Value = GetUIDateString(batchSettings.BestBeforeDate);
                    }

                    // After filling, focus moves to the DistNumber cell of the row.
                    autoGenerateAttribute.Active = true;
                }
                finally
                {
                    // The same set of wrappers is released here as on the early return above,
                    // covering both paths out of the fill.
                    Memory.ReleaseComObject(new object[] { bestBeforeDateAttribute, originAttribute, nextInspectionDateAttribute, lastInspectionDateAttribute, inspectionDateAttribute, consumeDateAttribute, warningConsumeDateAttribute, expiryDateAttribute, warningExpiryDateAttribute, qcStatusAttribute, statusAttribute, autoGenerateAttribute, matrix, item, items });
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion Methods
    }
}
