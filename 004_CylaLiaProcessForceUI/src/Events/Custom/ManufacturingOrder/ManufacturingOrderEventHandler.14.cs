/*
 * Applies a revision picked in a data selector to a manufacturing order form, and sets which cells
 * a routing grid lets the user edit. When the selector returns, the first selected row's Code
 * becomes the document's revision. The form is read into a document object, the revision is
 * changed, and the object is written back to the form. The grid helper reads each row's resource
 * type to decide whether the machine code cell or the time and rate cells can be edited, using
 * column positions found by the two lookup overloads.
 */
using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        #region "Item Events"

        /// <summary>
        /// Runs only while a selector holder form is recorded and the form that raised the event
        /// has the manufacturing order type.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            //after DataSelector returns - we have to check if call was made from MnO.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_ManufacOrd")
            {
                Form sourceForm = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    // SortedList keys are ordered, so Keys[0] is the lowest key and only that row
                    // is applied; when nothing is selected the method does nothing and the
                    // selector is not disposed.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        Dictionary<string, object> row = (Dictionary<string, object>)data[data.Keys[0]];
                        string code = (string)row["Code"];
                        string docName = (string)row["Description"];

                        IManufacturingOrder dataSelectorBO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        sourceForm.Freeze(true);

                        // A form in OK mode is switched to update mode so the new revision counts
                        // as an unsaved change.
                        if (sourceForm.Mode == BoFormMode.fm_OK_MODE)
                            sourceForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        (dataSelectorBO as API.Core.UIUDOBean).LoadFromForm(sourceForm);
                        dataSelectorBO.U_Revision = code;
                        (dataSelectorBO as API.Core.UIUDOBean).LoadToForm(sourceForm);
                        // The revision combobox is rebuilt after the new values are on the form.
                        API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(sourceForm);
                        sourceForm.Freeze(false);

                        // The selector is disposed only on success; after any caught exception it
                        // stays open.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
                catch (InvalidRevisionException ex)
                {
                    // An invalid revision only shows a status bar message and is not registered as
                    // an error.
                    ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                }
                catch (BillOfMaterialsNotExistsException ex)
                {
                    ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezes the form even when an exception was thrown after Freeze(true).
                    sourceForm.Freeze(false);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// For a task row (U_RscType "T") the machine code cell is editable and the listed time,
        /// rate and cycle cells are locked; every other row gets the reverse.
        /// </summary>
        public static void SetMachineCodeEditable(Grid grd)
        {
            DataTable dtGrid = grd.DataTable;
            int iMachine = GetGridColumnNumber(grd, "U_MachineCode");
            var itemsToDisable = GetGridColumnNumber(grd, new string[] { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate", "U_QueueRate", "U_HasCycles", "U_CycleCap", "U_NrOfResources" });

            for (int i = 0; i < dtGrid.Rows.Count; i++)
            {
                dynamic resType = dtGrid.GetValue("U_RscType", i);
                dynamic isTask = resType == "T";
                // Cell rows are one-based, so grid row 0 is row 1.
                grd.CommonSetting.SetCellEditable(i + 1, iMachine, isTask);
                // The listed indexes are zero-based, so 1 is added; iMachine already comes back
                // one-based.
                foreach (int c in itemsToDisable)
                    grd.CommonSetting.SetCellEditable(i + 1, c + 1, !isTask);
            }
        }

        /// <summary>
        /// Returns zero-based indexes in column order; names that match no column are skipped.
        /// </summary>
        private static List<int> GetGridColumnNumber(Grid mtx, string[] columnUID)
        {
            List<int> l = new List<int>();
            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                GridColumn col = mtx.Columns.Item(i);
                if (columnUID.Contains(col.UniqueID)) l.Add(i);
            }
            return l;
        }

        /// <summary>
        /// Returns a one-based position, so the third column gives 3, or 0 when no column matches.
        /// </summary>
        private static int GetGridColumnNumber(Grid grid, string coluid)
        {
            var i = 1;
            foreach (var obj in grid.Columns)
            {
                if (((GridColumn)obj).UniqueID == coluid)
                    return i;
                i++;
            }
            return 0;
        }

        #endregion
    }
}
