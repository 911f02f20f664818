/*
 * Controls which parts of the manufacturing order form can be edited, based on the operation
 * matrix and the form's data sources. When the operation selection changes,
 * OperationMatrixSelectionChanging writes the resource grid back to its DB data source and refills
 * it with the resources of the one selected operation. It then uses OperationHasHeaderQuentity and
 * EnableResourceIssueCell to decide whether the grid's issue type column may be edited. These
 * checks read the header actual quantity from @DORBEFEN_OMOR, while MakeOperationLinesDisable and
 * OnKeyDownAfter lock operation rows and reapply the status-based form settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /*
    Note: Consider using PF.UDO.ManufacturingOrderUDO.OnLoadEvent, PF.UDO.ManufacturingOrderUDO.OnPropertyChangedEvent, PF.UDO.ManufacturingOrderUDO.BeforeXXXEvents and PF.UDO.ManufacturingOrderUDO.AfterXXXEvents to write code
                                    rather than using System.Event. Where System.Event can be used in certain circumstances provides only half envent handling.
                                    For example: UDO Form Close menu Event FIRES. However DI Objects Close Event DOES NOT. Document Close Events Is UDO hence PF.UDO should fire. However DI Objects will not. 
                                     Another distiction is DI Event fires which creates problems as you require additional handling of DI.
                                    */
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        internal static void OperationMatrixSelectionChanging(SAPbouiCOM.Form form, bool SaveCurentValues = true)
        {

            try
            {
                // The finally block unfreezes the form even when a step below throws, so the form
                // never stays frozen.
                form.Freeze(true);
                // The LoadedL flag makes this load run only once per form: the order is built from
                // the form, gets an empty resource row, is loaded back, and is then marked "Y".
                if (!form.DataSources.UserDataSources.Item("LoadedL").Value.Equals("Y"))
                {
                    var mor = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.CreateFromForm(form);
                    mor.AddEmptyRowToResources();
                    mor.LoadToForm(form);
                    form.DataSources.UserDataSources.Item("LoadedL").Value = "Y";
                }
                var dataSources = form.DataSources;
                var DBDataSources = dataSources.DBDataSources;
                SAPbouiCOM.Matrix operation = (SAPbouiCOM.Matrix)form.Items.Item("Operation").Specific;
                var selectedRows = UITools.GetSelectedRowsFromMatrix(operation);
                SAPbouiCOM.DataTable dtRg = dataSources.DataTables.Item("OprRscGrdDT");
                SAPbouiCOM.DBDataSource DSOpr = DBDataSources.Item("@DORBEFEN_MOR12");
                SAPbouiCOM.DBDataSource DSRg = DBDataSources.Item("@DORBEFEN_MOR16");

                var excludeColumns = new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                // The grid still shows the previously selected operation, so its rows go back to
                // the data source before the grid is cleared below; the three key columns are not
                // copied back.
                if (SaveCurentValues) DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRg, DSRg, excludeColumns);
                // Resources are shown only when exactly one operation row is selected; zero or
                // several selected rows just empty the grid.
                if (selectedRows.Length == 1)
                {

                    // Operation row is selcted

                    // get Operation data

                    // only one row to be processed

                    string RtgCode = "";
                    string RtgOprCode = "";
                    string OprCode = "";
                    try
                    {
                        // The code columns are made visible only while their cells are read and
                        // are hidden again; if any read throws, the codes it missed stay empty and
                        // the data-source fallback below is used.
                        operation.Columns.Item("U_RtgCode").Visible = true;
                        operation.Columns.Item("RtgOprCode").Visible = true;
                        RtgCode = (operation.GetCellSpecific("U_RtgCode", selectedRows[0]) as SAPbouiCOM.EditText).Value.ToString();
                        RtgOprCode = (operation.GetCellSpecific("RtgOprCode", selectedRows[0]) as SAPbouiCOM.EditText).Value.ToString();
                        OprCode = (operation.GetCellSpecific("U_OprCode", selectedRows[0]) as SAPbouiCOM.EditText).Value.ToString();
                        operation.Columns.Item("U_RtgCode").Visible = false;
                        operation.Columns.Item("RtgOprCode").Visible = false;

                    }
                    catch { }
                    // clear table for neccessary data
                    Dictionary<string, string> con = new Dictionary<string, string>();
                    dtRg.Rows.Clear();
                    int offsetOpr = DSOpr.Offset;
                    // Matrix rows are 1-based and the data source is 0-based, so matrix row 3 is
                    // read from data source offset 2.
                    if (String.IsNullOrEmpty(RtgCode) || String.IsNullOrEmpty(RtgOprCode))
                    {
                        con.Add("U_RtgCode", DSOpr.GetValue("U_RtgCode", selectedRows[0] - 1).Trim());
                        con.Add("U_RtgOprCode", DSOpr.GetValue("U_RtgOprCode", selectedRows[0] - 1).Trim());
                        con.Add("U_OprCode", DSOpr.GetValue("U_OprCode", selectedRows[0] - 1).Trim());
                    }
                    else
                    {
                        con.Add("U_RtgCode", RtgCode);
                        con.Add("U_RtgOprCode", RtgOprCode);
                        con.Add("U_OprCode", OprCode);
                    }
                    var status = DSOpr.GetValue("U_Status", selectedRows[0] - 1).Trim();

                    // Copies into the grid only the resource rows whose routing, routing-operation
                    // and operation codes all equal the values in con, using
                    // FillDynamiclyResourceGrid while filling.
                    var resourceDocument = DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtRg, DSRg, con, FillDynamiclyResourceGrid);

                    SAPbouiCOM.Grid ResourcesGrid = (SAPbouiCOM.Grid)form.Items.Item("OprRscGrd").Specific;

                    VisualisationResourceGrid(form, ResourcesGrid, resourceDocument);

                    // A selected row without a routing-operation code (a new row) is taken as
                    // code 0.
                    EnableDisableResourceIssueType(form, int.TryParse(con["U_RtgOprCode"], out int rtgOprCode) ? rtgOprCode : 0, resourceDocument);
                }
                else
                {
                    // nothing or more than one operation selected - clear resources
                    dtRg.Rows.Clear();
                }
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Uses the order object's input/output rows to decide whether the issue type column is
        /// editable.
        /// </summary>
        public static void EnableDisableResourceIssueType(SAPbouiCOM.Form frm, int rtgOprCode, IManufacturingOrder mor)
        {
            EnableResourceIssueCell(frm, OperationHasHeaderQuentity(frm, rtgOprCode, mor));

        }
        /// <summary>
        /// This overload ignores the passed document and reads the input/output rows straight from
        /// the form's data sources.
        /// </summary>
        public static void EnableDisableResourceIssueType(SAPbouiCOM.Form frm, int rtgOprCode, XDocument mor)
        {


            EnableResourceIssueCell(frm, OperationHasHeaderQuentity(frm, rtgOprCode));

        }
        /// <summary>
        /// Returns true only when the header actual quantity is not above zero and no filled
        /// input/output row of this routing operation has InTimeCalc set to Yes. For example, an
        /// actual quantity of 0 with no such rows gives true, while an actual quantity of 5 gives
        /// false whatever the rows hold.
        /// </summary>
        public static bool OperationHasHeaderQuentity(SAPbouiCOM.Form frm, int RtgOpr, IManufacturingOrder mor)
        {

            // The query is lazy and runs only at Count(), after the header check; each row is cast
            // to ManufacturingOrderRoutingOperationInputOutput to call IsRowFilled.
            var items = mor.RoutingOperationInputOutput.Where(p => (p as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled() && p.U_RtgOprCode == RtgOpr && p.U_InTimeCalc == YesNoType.Yes);



            var DBDataSources = frm.DataSources.DBDataSources;
            SAPbouiCOM.DBDataSource inOutHeaderDS = DBDataSources.Item("@DORBEFEN_OMOR");
            // if header actual quantity is greater than 0 return false
            var globalActualQty = DoubleConverter.Converter.Convert(inOutHeaderDS.GetValue("U_ActualQty", 0).Trim());
            if (globalActualQty > 0) return false;
            // return true if no input/output of the operation is counted in time calculation
            return items.Count() == 0;
        }

        public static bool OperationHasHeaderQuentity(SAPbouiCOM.Form frm, int RtgOpr)
        {
            var DBDataSources = frm.DataSources.DBDataSources;
            SAPbouiCOM.DBDataSource inOutHeaderDS = DBDataSources.Item("@DORBEFEN_OMOR");
            SAPbouiCOM.DBDataSource inOutRowsDS = DBDataSources.Item("@DORBEFEN_MOR14");

            // if header actual quantity is greater than 0 return false
            var globalActualQty = DoubleConverter.Converter.Convert(inOutHeaderDS.GetValue("U_ActualQty", 0).Trim());
            if (globalActualQty > 0) return false;
            // if an input/output of the operation is counted in time calculation return false
            for (int i = 0; i < inOutRowsDS.Size; i++)
            {
                // The values are compared as trimmed text, so code 10 matches the stored value
                // "10".
                if (inOutRowsDS.GetValue("U_RtgOprCode", i).Trim() == RtgOpr.ToString()
                && inOutRowsDS.GetValue("U_InTimeCalc", i).Trim() == "Y")
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Only the U_IssueType column of the OprRscGrd grid changes; its editable flag applies to
        /// every grid row.
        /// </summary>
        public static void EnableResourceIssueCell(SAPbouiCOM.Form frm, bool enable)
        {

            SAPbouiCOM.Grid ResourcesGrid = (SAPbouiCOM.Grid)frm.Items.Item("OprRscGrd").Specific;
            ResourcesGrid.Columns.Item("U_IssueType").Editable = enable;

        }

        private void EnableDisableOperationBingShedulingCalculationsNew(SAPbouiCOM.Form frm, int RtgOprCdode)
        {
            var DataSources = frm.DataSources;
            SAPbouiCOM.DataTable dtRg = DataSources.DataTables.Item("OprRscGrdDT");
            SAPbouiCOM.DBDataSource inOutHeaderDS = DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            var globalActualQty = DoubleConverter.Converter.Convert(inOutHeaderDS.GetValue("U_ActualQty", 0).Trim());
            // find resource connnected with this operation
            int count = dtRg.Rows.Count;
            // When the header already has an actual quantity above zero, the method stops here.
            if (globalActualQty > 0)
            {
                return;
            }
            if (count == 0)
            {
                var upd = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.CreateFromForm(frm, "RtgOprResource");
                upd.RoutingOperationResources.Count(p => p.U_RtgOprCode == RtgOprCdode && p.U_IssueType == IssueType.GlobalCorrection);
                return;
            }
            var rtgCode = dtRg.GetValue("U_RtgCode", 0);
            var rtgOprCode = dtRg.GetValue("U_RtgOprCode", 0);
            if (RtgOprCdode == rtgOprCode)
            {
                for (int i = 0; i < count; i++)
                {
                    if (dtRg.GetValue("U_IssueType", i) == "B") return;
                }
                return;
            }
            var operationOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.CreateFromForm(frm, "RtgOprResource");
            operationOrder.RoutingOperationResources.Count(p => p.U_RtgOprCode == RtgOprCdode && p.U_IssueType == IssueType.GlobalCorrection);
        }

        /// <summary>
        /// Returns true only for edit boxes, matrices and combo boxes; every other item type gives
        /// false.
        /// </summary>
        private bool ItemIsEditable(SAPbouiCOM.Item item)
        {
            bool valueReturned = true;
            if (item.Type != SAPbouiCOM.BoFormItemTypes.it_EDIT && item.Type != SAPbouiCOM.BoFormItemTypes.it_MATRIX && item.Type != SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX)
            {
                valueReturned = false;
            }
            return valueReturned;
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only key presses in the remarks box or the JrnlTrnsId item are handled.
            if (itemEvent.ItemUID == "remBox" || itemEvent.ItemUID == "JrnlTrnsId")
            {
                // Acts only when the key press changed the form mode from the one kept in
                // modeBeforeKeyPassedAtRemarks, and that earlier mode was not find mode.
                if (modeBeforeKeyPassedAtRemarks != SAPbouiCOM.BoFormMode.fm_FIND_MODE && itemEvent.CurrentForm.Mode != modeBeforeKeyPassedAtRemarks)
                {
                    try
                    {
                        // Item "9" holds the order status: "FI" reapplies the Finished settings
                        // and "CL" the Closed ones.
                        SAPbouiCOM.ComboBox combo = itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.ComboBox;
                        if (combo.Value == "FI")
                        {
                            CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(itemEvent.CurrentForm, ManufacturingOrderStatus.Finished, true);
                        }
                        else if (combo.Value == "CL")
                        {
                            CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(itemEvent.CurrentForm, ManufacturingOrderStatus.Closed, true);
                        }
                        else
                        {
                            // For any other status, this return still runs the finally block, so
                            // the form is unfrozen.
                            return;
                        }
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Makes the key columns read-only on operation rows whose status is not "NS", and editable
        /// on rows that are still "NS".
        /// </summary>
        internal static void MakeOperationLinesDisable(SAPbouiCOM.Form frm)
        {
            var mtrOpertion = (SAPbouiCOM.Matrix)frm.Items.Item("Operation").Specific;
            // Writes pending matrix edits to the data source before the rows are examined.
            mtrOpertion.FlushToDataSource();
            List<Int32> stati = new List<int>();
            SAPbouiCOM.DBDataSource dsOpr = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
            // stati collects the 0-based indexes of rows whose status combo is not "NS".
            for (int i = 0; i < mtrOpertion.RowCount; i++)
            {
                if(((SAPbouiCOM.ComboBox)mtrOpertion.GetCellSpecific("U_Status", i + 1)).Value != "NS")
                {
                    stati.Add(i);
                }
            }

            // oprLockedItems
            var lockedItemsUIDs = new[] { "U_OprCode", "OperName", "OvlCode" , "Sequence", "OvlValue", "OvlID" };
            List<int> indexesToBeLocked = new List<int>();

            // Finds the position of each locked column by its UniqueID, because SetCellEditable
            // takes column positions and not IDs.
            for (int i = 0; i < mtrOpertion.Columns.Count; i++)
            {

                var columnId = mtrOpertion.Columns.Item(i).UniqueID;
                if ( lockedItemsUIDs.Contains(columnId))
                {
                    indexesToBeLocked.Add(i);
                }
            }

            for (int i = 0; i < mtrOpertion.RowCount; i++)
            {
                foreach (var index in indexesToBeLocked)
                {
                    // SetCellEditable takes 1-based row numbers, so index i becomes row i + 1. For
                    // example, if the rows have statuses NS and then another value, stati is {1}:
                    // row 1 stays editable and row 2 is locked in these columns.
                    mtrOpertion.CommonSetting.SetCellEditable(i + 1, index, !stati.Contains(i));
                }
            }
        }
    }
}
