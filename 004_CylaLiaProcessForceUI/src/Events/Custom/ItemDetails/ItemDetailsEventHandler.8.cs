/*
 * Handles the after-validate event on the item details form through independent blocks, each
 * picked by which item fired, so one event can run more than one block. Changed items in
 * controlsToValidate cause the form to be read into a fresh item-details bean and written straight
 * back. A changed stock text box copies its values into the @DORBEFEN_IDT1 row of the revision
 * chosen in the combo. A changed warehouse matrix, with MibwCbx checked, totals per-warehouse
 * stock into the header fields and that same revision row.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;

using SAPbouiCOM;

using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails {
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal partial class ItemDetailsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// The blocks run in order: refresh, stock text boxes, planning data tab, warehouse matrix.
        /// An item that is in controlsToValidate and is also a stock text box goes through both the
        /// refresh and the revision update.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID)) {
                var form = itemEvent.CurrentForm;
                // The bean is created with an empty key and holds only what LoadFromForm reads
                // from the form.
                var bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails) as IItemDetails;

                try {
                    // Freezing stops the form from redrawing during the load and write-back, and
                    // the finally block unfreezes it even if either step throws.
                    form.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)bean).LoadFromForm(form);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)bean).LoadToForm(form);
                } catch (Exception e) {
                    // Errors are shown in the status bar and not rethrown, so the later blocks
                    // still run for this event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_FormRefreshError", e.Message);
                } finally {
                    form.Freeze(false);
                }
            }

            if (itemEvent.ItemChanged) {
                if (itemEvent.ItemUID == "invMaxTxt" || itemEvent.ItemUID == "invreqPur" || itemEvent.ItemUID == "invMinTxt") {
                    var form = itemEvent.CurrentForm;

                    // Only the header and the revision matrix are loaded, which is enough to list
                    // the revisions.
                    IItemDetails bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)bean).LoadFromForm(form, "header", "idtRevMtx");

                    var items = form.Items;
                    var dss = form.DataSources;
                    var idtDBDss = dss.DBDataSources;
                    var idtDBDs = idtDBDss.Item("@DORBEFEN_IDT1");

                    var maxControl = items.Item("invMaxTxt");
                    var minControl = items.Item("invMinTxt");
                    var reqControl = items.Item("invreqPur");

                    EditText maxText = maxControl.Specific;
                    EditText minText = minControl.Specific;
                    EditText reqText = reqControl.Specific;

                    var revisionCombo = items.Item("inrevcbx");
                    ComboBox revisionComboSpecific = revisionCombo.Specific;

                    var revisionIDTItem = items.Item("idtRevMtx");
                    Matrix revisionIDTMatrix = revisionIDTItem.Specific;

                    try {
                        form.Freeze(true);
                        var index = 0;

                        // The position of a revision in bean.Revisions is used as its row index in
                        // @DORBEFEN_IDT1, so this assumes both list revisions in the same order. The
                        // counter advances for every revision, matched or not.
                        foreach (IItemDetailsRevisions revision in bean.Revisions) {
                            // Matching is an exact string compare against the combo value. With
                            // revisions A, B, C and "B" selected, only row 1 is written. If
                            // nothing matches, no row changes.
                            if (revision.U_Code == revisionComboSpecific.Value) {
                                // The raw text of each edit box is stored as it stands, with no
                                // parsing.
                                idtDBDs.SetValue("U_ReqStock", index, reqText.Value);
                                idtDBDs.SetValue("U_MinStock", index, minText.Value);
                                idtDBDs.SetValue("U_MaxStock", index, maxText.Value);
                            }

                            index++;
                        }

                        // Reloading from the data source makes the revision matrix show the values
                        // just written to @DORBEFEN_IDT1.
                        revisionIDTMatrix.LoadFromDataSourceEx();
                    } finally {
                        form.Freeze(false);
                        // Every COM object fetched in this block is released here, whether the
                        // loop succeeds or throws.
                        Memory.ReleaseComObject(revisionIDTMatrix, revisionIDTItem, revisionComboSpecific, revisionCombo,
                                                reqText, minText, maxText, reqControl, minControl, maxControl, idtDBDs, idtDBDss, dss, items);
                    }
                }
            }

            // This check ignores ItemChanged, so the planning tab is synchronized on every
            // validate of these controls.
            if (planningDataTabControls.Contains(itemEvent.ItemUID)) {
                SynchronizePanningDataTab(itemEvent.CurrentForm);
            }

            // Unlike the stock text box block, this block does not freeze the form.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "invWhsMtx") {
                var form = itemEvent.CurrentForm;
                var items = form.Items;

                var copyDataControl = items.Item("MibwCbx");
                CheckBox copyDataSpecific = copyDataControl.Specific;

                var maxControl = items.Item("invMaxTxt");
                var minControl = items.Item("invMinTxt");
                var reqControl = items.Item("invreqPur");

                EditText maxText = maxControl.Specific;
                EditText minText = minControl.Specific;
                EditText reqText = reqControl.Specific;

                var dss = form.DataSources;
                var idtDBDss = dss.DBDataSources;
                var idtDBDs = idtDBDss.Item("@DORBEFEN_IDT1");

                var revisionIDTItem = items.Item("idtRevMtx");
                Matrix revisionIDTMatrix = revisionIDTItem.Specific;

                var revisionCombo = items.Item("inrevcbx");
                ComboBox revisionComboSpecific = revisionCombo.Specific;

                var matrixDataTable = dss.DataTables.Item("InvDatDT");
                var matrixDBs = idtDBDss.Item("@DORBEFEN_IDT13");

                try {
                    // If the copy box is unchecked, nothing is recalculated and the finally block
                    // only releases the COM objects.
                    if (copyDataSpecific.Checked) {
                        var columns = new System.Collections.Generic.List<string> { "U_RevisionCode", "U_WhsCode" };
                        // The data table is pushed into @DORBEFEN_IDT13 first, so the bean loaded
                        // next sees the lines just edited in the warehouse matrix.
                        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(matrixDataTable, matrixDBs, columns);

                        // This bean reads the header and the warehouse matrix, so its
                        // InventoryLines come from the data copied just above.
                        IItemDetails bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)bean).LoadFromForm(form, "header", "invWhsMtx");
                        double minSum = 0, maxSum = 0, reqSum = 0;

                        // Lines with an empty or null warehouse code are skipped. With lines (W1,
                        // min 2), (W2, min 3) and ("", min 5), minSum is 5.
                        foreach (var lines in bean.InventoryLines.Where(p => !string.IsNullOrEmpty(p.U_WhsCode))) {
                            minSum += lines.U_MinStock;
                            maxSum += lines.U_MaxStock;
                            reqSum += lines.U_ReqStock;
                        }

                        // ToString uses the invariant culture, so the decimal separator is always a
                        // point whatever the client's regional settings.
                        form.DataSources.UserDataSources.Item("MinstoUds").Value = minSum.ToString(CultureInfo.InvariantCulture);
                        form.DataSources.UserDataSources.Item("MaxstoUds").Value = maxSum.ToString(CultureInfo.InvariantCulture);
                        form.DataSources.UserDataSources.Item("ReqstoUds").Value = reqSum.ToString(CultureInfo.InvariantCulture);

                        var index = 0;

                        // A second bean is needed because the first loaded only the warehouse
                        // matrix and not the revisions.
                        IItemDetails revisionBean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)revisionBean).LoadFromForm(form, "header", "idtRevMtx");

                        // The index is the same running position as in the stock text box block,
                        // so the same ordering between Revisions and @DORBEFEN_IDT1 is assumed.
                        foreach (IItemDetailsRevisions revision in revisionBean.Revisions) {
                            if (revision.U_Code == revisionComboSpecific.Value) {
                                // The totals are written as invariant-culture strings, not the
                                // text box values.
                                idtDBDs.SetValue("U_ReqStock", index, reqSum.ToString(CultureInfo.InvariantCulture));
                                idtDBDs.SetValue("U_MinStock", index, minSum.ToString(CultureInfo.InvariantCulture));
                                idtDBDs.SetValue("U_MaxStock", index, maxSum.ToString(CultureInfo.InvariantCulture));
                            }

                            index++;
                        }

                        // The revision matrix is reloaded only on the checked path, after its data
                        // source has been updated.
                        revisionIDTMatrix.LoadFromDataSourceEx();
                    }
                } finally {
                    // The objects are released in the finally block, so they are freed even if the
                    // copy or either bean load throws.
                    Memory.ReleaseComObject(idtDBDs, idtDBDss, dss, matrixDBs, matrixDataTable, maxText, minText, reqText,
                                            maxControl, minControl, reqControl, copyDataControl, copyDataSpecific,
                                            revisionIDTMatrix, revisionIDTItem, revisionComboSpecific, revisionCombo, items);
                }
            }
        }
    }
}
