/*
 * Removes input or output items bound to a routing operation on a manufacturing order and then
 * refreshes the binding form. Each of the four removal methods takes the operation key (U_OprCode,
 * U_RtgOprCode) from one row of a "selected items" grid. It collects the U_IOOprCode values to
 * remove: every grid row for the clear methods, only the selected rows for the delete methods. It
 * then deletes the matching lines from RoutingOperationInputOutput of the order cached for the
 * form under "udo". Afterwards it recomputes ratios from the removed lines, rebuilds the item
 * grids, refills the selected-items table for that operation and direction, and marks the form as
 * changed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.ConvertersValidatorsAndRules;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.USFData;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingDocuments.FormMOComponentSelection;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingDocuments.FormManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperations.MachineTime;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Removes every row shown in the output grid "OBSelOutGr" from the order's operation
        /// input/output lines, not just the selected ones.
        /// </summary>
        private void ClarSelectedOutItems(Form form)
        {
            try
            {
                // Freezing stops repaints during the many deletions and grid reloads; the finally
                // block unfreezes the form on every exit, including the early return below.
                form.Freeze(true);
                Grid grid = (form.Items.Item("OBSelOutGr").Specific as Grid);

                // With an empty grid there is nothing to remove, and row 0 below would not exist.
                if (grid.Rows.Count == 0)
                    return;

                // The document edited here is the one cached for this form under "udo"; the
                // removals change it in memory and the grids below are rebuilt from it.
                var frmUDO = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                SAPbouiCOM.DataTable dataTableSelectedItems = grid.DataTable;
                // The operation key is read from row 0 only, so all grid rows are assumed to share
                // it; a row from another operation would never match the scan below.
                string OprCode = dataTableSelectedItems.GetValue("U_OprCode", 0);
                int RtgOptCode = dataTableSelectedItems.GetValue("U_RtgOprCode", 0);

                List<int> ListOprCode = new List<int>();
                // Duplicates in this list are harmless because it is only used with Contains.
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    int tmpOprCode = dataTableSelectedItems.GetValue("U_IOOprCode", i);
                    ListOprCode.Add(tmpOprCode);
                }

                var Indexes = new List<int>();
                var items = new List<Tuple<string, ManufacturingComponentType, int>>();

                // A line matches only when its operation code, its routing operation code and its
                // input/output code all agree, so a line with the same input/output code under a
                // different operation is kept.
                for (int i = 0; i < frmUDO.RoutingOperationInputOutput.Count; i++)
                {
                    // SetCurrentLine moves the cursor so that the property reads below return the
                    // values of line i.
                    frmUDO.RoutingOperationInputOutput.SetCurrentLine(i);
                    var i_OprCode = frmUDO.RoutingOperationInputOutput.U_OprCode;
                    var i_RtgOprCode = frmUDO.RoutingOperationInputOutput.U_RtgOprCode;
                    var i_IOOprCode = frmUDO.RoutingOperationInputOutput.U_IOOprCode;
                    if ((i_OprCode == OprCode) && (i_RtgOprCode == RtgOptCode) && (ListOprCode.Contains(i_IOOprCode)))
                    {
                        Indexes.Add(i);
                        // Routing code, item type and base line are captured before deletion
                        // because the line's values are gone afterwards; CalculateRatioAuto
                        // receives this list.
                        items.Add(Tuple.Create<string, ManufacturingComponentType, int>(frmUDO.RoutingOperationInputOutput.U_RtgCode, frmUDO.RoutingOperationInputOutput.U_ItemType, frmUDO.RoutingOperationInputOutput.U_BaseLine));
                    }

                }
                Indexes.Reverse();

                foreach (var i in Indexes)
                {
                    frmUDO.RoutingOperationInputOutput.DelRowAtPos(i);
                }

                // Runs after the deletions so that ratios are recomputed over the lines that
                // remain.
                CalculateRatioAuto(frmUDO, items);

                // Rebuilds the input/output item lists from the document now that its lines have
                // changed.
                LoadInOutItems(form, frmUDO, -1);

                // The selected-output table is emptied and then refilled with only the lines still
                // bound to this operation in direction "O", so the grid shows what remains.
                var oFakeDataTable = form.DataSources.DataTables.Item("OBSelOut");
                oFakeDataTable.Rows.Clear();

                FillSelectedItems(new Dictionary<string, string>
                                            {
                                                {"U_OprCode",OprCode},
                                                {"U_RtgOprCode",RtgOptCode.ToString()},
                                                {"U_Direction","O"}
                                            }, frmUDO, oFakeDataTable);

                // Flags the form as modified so the change to the document can be saved.
                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Input-side counterpart of ClarSelectedOutItems: the same steps run on grid "OBSelInGrd",
        /// data table "OBSelIN" and direction "I".
        /// </summary>
        private void ClarSelectedInItems(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = (form.Items.Item("OBSelInGrd").Specific as Grid);

                if (grid.Rows.Count == 0)
                    return;

                var frmUDO = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                SAPbouiCOM.DataTable dataTableSelectedItems = grid.DataTable;
                // As on the output side, the operation key comes from row 0 and all rows are
                // assumed to belong to that one operation.
                string OprCode = dataTableSelectedItems.GetValue("U_OprCode", 0);
                int RtgOptCode = dataTableSelectedItems.GetValue("U_RtgOprCode", 0);


                List<int> ListOprCode = new List<int>();
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    int tmpOprCode = dataTableSelectedItems.GetValue("U_IOOprCode", i);
                    ListOprCode.Add(tmpOprCode);
                }

                var Indexes = new List<int>();
                var items = new List<Tuple<string, ManufacturingComponentType, int>>();

                for (int i = 0; i < frmUDO.RoutingOperationInputOutput.Count; i++)
                {
                    frmUDO.RoutingOperationInputOutput.SetCurrentLine(i);
                    var i_OprCode = frmUDO.RoutingOperationInputOutput.U_OprCode;
                    var i_RtgOprCode = frmUDO.RoutingOperationInputOutput.U_RtgOprCode;
                    var i_IOOprCode = frmUDO.RoutingOperationInputOutput.U_IOOprCode;
                    // The same three-part match is used here; input lines of other operations are
                    // left untouched.
                    if ((i_OprCode == OprCode) && (i_RtgOprCode == RtgOptCode) && (ListOprCode.Contains(i_IOOprCode)))
                    {
                        Indexes.Add(i);
                        items.Add(Tuple.Create<string, ManufacturingComponentType, int>(frmUDO.RoutingOperationInputOutput.U_RtgCode, frmUDO.RoutingOperationInputOutput.U_ItemType, frmUDO.RoutingOperationInputOutput.U_BaseLine));
                    }

                }
                // Deletion again runs from the highest index down so that earlier positions do not
                // shift.
                Indexes.Reverse();

                foreach (var i in Indexes)
                {
                    frmUDO.RoutingOperationInputOutput.DelRowAtPos(i);
                }

                CalculateRatioAuto(frmUDO, items);

                LoadInOutItems(form, frmUDO, -1);

                // Cleared before refilling so that the grid lists only the input lines left for
                // this operation.
                var oFakeDataTable = form.DataSources.DataTables.Item("OBSelIN");
                oFakeDataTable.Rows.Clear();

                FillSelectedItems(new Dictionary<string, string>
                                            {
                                                {"U_OprCode",OprCode},
                                                {"U_RtgOprCode",RtgOptCode.ToString()},
                                                {"U_Direction","I"}
                                            }, frmUDO, oFakeDataTable);

                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Removes only the rows the user selected in the output grid. If nothing is selected, it
        /// shows a translated error in the status bar and returns with no change.
        /// </summary>
        private void DelItemToSelectedItemsOUT(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = (form.Items.Item("OBSelOutGr").Specific as Grid);

                if (grid.Rows.Count == 0)
                    return;
                if (grid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }


                var frmUDO = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                SAPbouiCOM.DataTable dataTableSelectedItems = grid.DataTable;
                // The first row in selection order supplies the operation key; every other
                // selected row is assumed to share it.
                var Selectedrow = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                // A grid row position is not the same index as a data table row, so it is mapped
                // with GetDataTableRowIndex before values are read.
                Selectedrow = grid.GetDataTableRowIndex(Selectedrow);

                string OprCode = dataTableSelectedItems.GetValue("U_OprCode", Selectedrow);
                int RtgOptCode = dataTableSelectedItems.GetValue("U_RtgOprCode", Selectedrow);



                List<int> ListOprCode = new List<int>();
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    // Each pass reads the next selected row, mapped to its data table row, so the
                    // list holds the code of every selected row.
                    int tmpOprCode = dataTableSelectedItems.GetValue("U_IOOprCode", grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder)));
                    ListOprCode.Add(tmpOprCode);
                }

                var Indexes = new List<int>();
                var items = new List<Tuple<string, ManufacturingComponentType, int>>();

                // Lines of the same operation whose input/output code was not selected fail the
                // Contains test and stay.
                for (int i = 0; i < frmUDO.RoutingOperationInputOutput.Count; i++)
                {
                    frmUDO.RoutingOperationInputOutput.SetCurrentLine(i);
                    var i_OprCode = frmUDO.RoutingOperationInputOutput.U_OprCode;
                    var i_RtgOprCode = frmUDO.RoutingOperationInputOutput.U_RtgOprCode;
                    var i_IOOprCode = frmUDO.RoutingOperationInputOutput.U_IOOprCode;
                    if ((i_OprCode == OprCode) && (i_RtgOprCode == RtgOptCode) && (ListOprCode.Contains(i_IOOprCode)))
                    {
                        Indexes.Add(i);
                        // Each removed line's routing code, item type and base line are kept for
                        // the ratio recalculation after deletion.
                        items.Add(Tuple.Create<string, ManufacturingComponentType, int>(frmUDO.RoutingOperationInputOutput.U_RtgCode, frmUDO.RoutingOperationInputOutput.U_ItemType, frmUDO.RoutingOperationInputOutput.U_BaseLine));
                    }

                }
                // Highest index first, so each DelRowAtPos still points at the intended line.
                Indexes.Reverse();

                foreach (var i in Indexes)
                {
                    frmUDO.RoutingOperationInputOutput.DelRowAtPos(i);
                }

                CalculateRatioAuto(frmUDO, items);

                LoadInOutItems(form, frmUDO, -1);

                var oFakeDataTable = form.DataSources.DataTables.Item("OBSelOut");
                // Emptied before refilling so that removed rows disappear from the output grid.
                oFakeDataTable.Rows.Clear();

                FillSelectedItems(new Dictionary<string, string>
                                            {
                                                {"U_OprCode",OprCode},
                                                {"U_RtgOprCode",RtgOptCode.ToString()},
                                                {"U_Direction","O"}
                                            }, frmUDO, oFakeDataTable);

                SetUpdateForm(form);

            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Only OK mode is switched to update mode; a form in any other mode keeps it.
        /// </summary>
        private void SetUpdateForm(Form frm)
        {
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// Input-side counterpart of DelItemToSelectedItemsOUT, working on grid "OBSelInGrd" and
        /// direction "I".
        /// </summary>
        private void DelItemToSelectedItemsIN(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = (form.Items.Item("OBSelInGrd").Specific as Grid);

                if (grid.Rows.Count == 0)
                    return;
                if (grid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }

                var frmUDO = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                SAPbouiCOM.DataTable dataTableSelectedItems = grid.DataTable;
                // GridRead fetches the same grid item as grid, so row indexes from the selection
                // are mapped by the grid they came from.
                Grid GridRead = (form.Items.Item("OBSelInGrd").Specific as Grid);
                var father = form.DataSources.UserDataSources.Item("FatherUID").Value.Trim();
                var fatherForm = ConnectionHolder.Application.Forms.Item(father);


                // The first selected row in selection order gives the operation key, after mapping
                // to its data table row.
                int Selectedrow = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                Selectedrow = GridRead.GetDataTableRowIndex(Selectedrow);

                string OprCode = dataTableSelectedItems.GetValue("U_OprCode", Selectedrow);
                int RtgOptCode = dataTableSelectedItems.GetValue("U_RtgOprCode", Selectedrow);


                List<int> ListOprCode = new List<int>();
                // Collects the input/output code of each selected row, each mapped to its data
                // table row first.
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    int tmpOprCode = dataTableSelectedItems.GetValue("U_IOOprCode", GridRead.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder)));
                    ListOprCode.Add(tmpOprCode);
                }

                var Indexes = new List<int>();
                var items = new List<Tuple<string, ManufacturingComponentType, int>>();

                for (int i = 0; i < frmUDO.RoutingOperationInputOutput.Count; i++)
                {
                    frmUDO.RoutingOperationInputOutput.SetCurrentLine(i);
                    var i_OprCode = frmUDO.RoutingOperationInputOutput.U_OprCode;
                    var i_RtgOprCode = frmUDO.RoutingOperationInputOutput.U_RtgOprCode;
                    var i_IOOprCode = frmUDO.RoutingOperationInputOutput.U_IOOprCode;
                    // The match requires the operation key and a selected input/output code, so
                    // unselected input lines of the operation are kept.
                    if ((i_OprCode == OprCode) && (i_RtgOprCode == RtgOptCode) && (ListOprCode.Contains(i_IOOprCode)))
                    {
                        Indexes.Add(i);
                        items.Add(Tuple.Create<string, ManufacturingComponentType, int>(frmUDO.RoutingOperationInputOutput.U_RtgCode, frmUDO.RoutingOperationInputOutput.U_ItemType, frmUDO.RoutingOperationInputOutput.U_BaseLine));
                    }

                }
                // Reversed so that deletions run from the highest index down.
                Indexes.Reverse();

                foreach (var i in Indexes)
                {
                    frmUDO.RoutingOperationInputOutput.DelRowAtPos(i);
                }

                // Ratios are recomputed after the lines are gone, using the values captured for
                // each removed line.
                CalculateRatioAuto(frmUDO, items);

                LoadInOutItems(form, frmUDO, -1);

                // The input selection table is passed to FillSelectedItems with this operation's
                // key and direction "I".
                var oFakeDataTable = form.DataSources.DataTables.Item("OBSelIN");

                FillSelectedItems(new Dictionary<string, string>
                                            {
                                                {"U_OprCode",OprCode},
                                                {"U_RtgOprCode",RtgOptCode.ToString()},
                                                {"U_Direction","I"}
                                            }, frmUDO, oFakeDataTable);

                // Puts the form into update mode if it was in OK mode, so the removal can be
                // saved.
                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

    }
}
