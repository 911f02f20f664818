/*
 * Handles SAP Business One item events for forms of type "41", tracking the item code chosen in
 * matrix "35" in _CurrItemCode and the clicked row of matrix "3" in _CurrRow. Loading the form
 * updates its layout, takes the item code from the topmost selected row, writes it to the form
 * through SetItemCodeDs, adjusts font sizes and adds a revision choose-from-list to column
 * "U_Revision" of matrix "3". Later clicks on matrix "35" replace the item code. The revision list
 * is filtered by the selected item code before it opens, and the chosen revision is written into
 * the matrix row after it closes.
 */
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    using SAP = SAPbouiCOM;

    /// <summary>
    /// The attribute and HandleEvent both tie this handler to form type "41".
    /// </summary>
    [EnableEvent("41")]
    internal class BatchDetailsEventHandler : ApplicationItemEvent
    {
        #region ctor

        public BatchDetailsEventHandler()
        {
            // Row tracking starts at the first row of matrix "3" until a click on that matrix
            // records another row.
            _CurrRow = 1;
        }
        #endregion
        #region overrides
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only while no item code is held, so a code chosen by an earlier click
                // survives reactivation; otherwise the code comes from row 1 of the item matrix.
                if (_CurrItemCode == null || _CurrItemCode == "")
                {
                    _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    if (_CurrItemCode == null)
                        throw new Exception("GetItemCode method returns null.");
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Row > 0 limits this to clicks on actual rows of the item matrix "35", not its
                // header.
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {
                    var itemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                    if (itemCode != null)
                    {
                        _CurrItemCode = itemCode;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }
                    // Choosing another item sets the tracked batch row back to the first row, even
                    // when the item code could not be read.
                    _CurrRow = 1;
                }
                if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
                {
                    var sapItems = itemEvent.CurrentForm.Items;
                    SAP.Item sapItem = sapItems.Item("3");
                    SAP.Matrix models = sapItem.Specific as SAP.Matrix;
                    // Clicks below the last row of matrix "3" are ignored, so _CurrRow stays
                    // within 1..RowCount.
                    if (itemEvent.Row <= models.RowCount)
                    {
                        _CurrRow = itemEvent.Row;
                    }
                    // The matrix, item and items COM wrappers are released once the row count has
                    // been read.
                    Marshal.ReleaseComObject(models);
                    Marshal.ReleaseComObject(sapItem);
                    Marshal.ReleaseComObject(sapItems);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Validation without a changed value does nothing.
                if (!itemEvent.ItemChanged)
                {
                    return;
                }

                // Changing column "2" of matrix "3" sets default batch statuses for that row.
                if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
                {
                    BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Lets SAP keep processing the event after this handler.
                base.SetBubbleEvent(true);
                BatchesSetupFormUpdater tmp = new BatchesSetupFormUpdater();

                // A failed layout update only shows an error in the status bar, so the item code,
                // font and revision list setup below still run.
                try
                {
                    tmp.UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", ex.Message);
                }

                // The topmost selected row of the item matrix gives the starting item code.
                _CurrItemCode =
                    BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm,
                        BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var eChoose = itemEvent.CFL_Event;

                // Only the revision list is filtered, using the item code selected in matrix "35".
                if (eChoose.ChooseFromListUID == "CFL_RevisionCode")
                {
                    SAP.Form form = itemEvent.CurrentForm;

                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, eChoose.ChooseFromListUID, GetSelectedItemCode(form));
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAP.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A closed list with no selection (Rows.Count of 0) leaves the matrix unchanged.
                if (oCFLEvento != null && oCFLEvento.SelectedObjects != null &&
                    oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    string sCFL_ID = oCFLEvento.ChooseFromListUID;
                    SAP.Form oForm = itemEvent.CurrentForm;

                    if (sCFL_ID == "CFL_RevisionCode")
                    {
                        // Only the first selected record is used: its U_Code and U_Description
                        // fill U_Revision and U_RevisionDesc in the row the list was opened from.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(oForm, "3",
                            "U_Revision",
                            "U_RevisionDesc", itemEvent.Row,
                            oCFLEvento.SelectedObjects.GetValue("U_Code", 0),
                            oCFLEvento.SelectedObjects.GetValue("U_Description", 0), true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for form type "41".
                return itemEvent.FormTypeEx == "41";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region localFunctions

        /// <summary>
        /// Reads ItemCode from the SBDR data source for the first selected row of matrix "35",
        /// falling back to _CurrItemCode when no row is selected.
        /// </summary>
        private string GetSelectedItemCode(SAP.Form form)
        {
            SAP.Items items = form.Items;
            SAP.Item matrixItem = items.Item("35");
            SAP.Matrix matrix = matrixItem.Specific as SAP.Matrix;
            SAP.DataSource dataSources = form.DataSources;
            SAP.DBDataSources dbDataSources = dataSources.DBDataSources;
            SAP.DBDataSource dataSource = dbDataSources.Item("SBDR");

            try
            {
                var rowIndex = matrix.GetNextSelectedRow(0, SAP.BoOrderType.ot_SelectionOrder);
                // GetNextSelectedRow returns a 1-based matrix row while the data source is indexed
                // from 0, so row 1 reads record 0; if no row is selected the result is -1 and the
                // item code held by the handler is used instead.
                if (rowIndex < 1)
                    return _CurrItemCode;
                return dataSource.GetValue("ItemCode", rowIndex - 1);
            }
            finally
            {
                // The finally block releases the COM objects, data source first, even when reading
                // the value throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource, dbDataSources, dataSources, matrix, matrixItem, items);
            }
        }
        #endregion
    }
}
