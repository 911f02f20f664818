/*
 * Copies grid data from form data tables into database-bound data sources before saving, and fills
 * status combo boxes with the codes allowed for the form's mode and the stored status.
 * SaveAllDataTables pushes three data tables into their DBDataSources and can then empty the
 * tables. The header and operation status fillers each call ClearComboBox and then add codes with
 * translated descriptions. For a saved record they first query the stored U_Status: by DocEntry
 * for the header, and by DocEntry, line number and operation code for a matrix row. Both freeze
 * the form while they work and unfreeze it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public static void SaveAllDataTables(Form frm, bool clearDataTables)
        {

            DataTable routingResourceDT = frm.DataSources.DataTables.Item("OprRscGrdDT");
            DBDataSource routingResourceDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
            // Routing resources are keyed by routing, operation and routing-operation code. The
            // property lists below extend this same set of keys.
            List<string> keyFields = new List<string> { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };

            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(routingResourceDT, routingResourceDBDS, keyFields, "");

            // Rows are cleared only after the copy call has returned, so the data has already been
            // passed to the DBDataSource. Clearing before the copy would hand it an empty table.
            if (clearDataTables)
                routingResourceDT.Rows.Clear();

            DataTable resourcePropertyDT = frm.DataSources.DataTables.Item("ResPropDT");
            DBDataSource resourcePropertyDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR17");
            // Resource properties need the routing keys plus the property code and U_RtOpRscCode,
            // because one routing operation can have several resources and each resource can have
            // several properties.
            List<string> resourcePropertyKeyFields = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_RtOpRscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resourcePropertyDT, resourcePropertyDBDS, resourcePropertyKeyFields, "");

            if (clearDataTables)
                resourcePropertyDT.Rows.Clear();

            DataTable operationPropertyDT = frm.DataSources.DataTables.Item("OperPrpDT");
            DBDataSource operationPropertyDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR13");
            // Operation properties use the routing keys plus the property code. They carry no
            // resource code, since they belong to the operation itself.
            List<string> operationPropertyKeyFields = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationPropertyDT, operationPropertyDBDS, operationPropertyKeyFields, "");

            if (clearDataTables)
                operationPropertyDT.Rows.Clear();
        }

        /// <summary>
        /// Adds to header combo "9" any of the six status codes it does not already hold, without
        /// clearing it first. For example, a combo holding NS and CL gains SC, RL, ST and FI after
        /// them. A second call adds nothing.
        /// </summary>
        private void UpfillStatusValues(Form frm)
        {
            var cb = (SAPbouiCOM.ComboBox)frm.Items.Item("9").Specific;
            // The existing values are copied into a list first so that each Contains check below
            // is a plain list lookup instead of a walk through ValidValues.
            var values = new List<string>();
            for (var i = 0; i < cb.ValidValues.Count; i++)
            {
                values.Add(cb.ValidValues.Item(i).Value);
            }

            if (!values.Contains("NS"))
                cb.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
            if (!values.Contains("SC"))
                cb.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
            if (!values.Contains("RL"))
                cb.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
            if (!values.Contains("ST"))
                cb.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
            if (!values.Contains("FI"))
                cb.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
            if (!values.Contains("CL"))
                cb.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
        }

        /// <summary>
        /// Rebuilds the choices of header combo "9" from scratch. Find mode offers all six codes so
        /// any status can be searched. Add mode offers only NS, SC and RL. In any other mode the
        /// choices depend on the status stored in the database, not on the value currently shown on
        /// screen.
        /// </summary>
        private void FillValedValuesToHeader(Form form, PItemEvent itemEvent)
        {
            try
            {
                // Freeze is inside the try block, so the finally block unfreezes the form even if
                // the lookup or the query throws.
                form.Freeze(true);
                var comboBox = form.Items.Item("9").Specific as ComboBox;
                ClearComboBox(comboBox);
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    comboBox.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    comboBox.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                }
                else
                {
                    if (form.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                        comboBox.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                        comboBox.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    }
                    else
                    {
                        DBDataSource oDBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                        int docEntry = 0;

                        // If DocEntry is empty or not a number, TryParse fails and docEntry stays
                        // 0, which is then passed to the query as is.
                        int.TryParse(oDBDataSource.GetValue("DocEntry", 0), out docEntry);
                        var queryManager = new QueryManager();
                        queryManager.SimpleTableName = "@DORBEFEN_OMOR";
                        queryManager.SetSimpleResultFields("U_Status");
                        queryManager.SetSimpleWhereFields("DocEntry");
                        String status = null;
                        // The recordset is disposed as soon as U_Status has been read. Only the
                        // first row's value is used.
                        using (var recordset = queryManager.ExecuteSimpleParameters("", docEntry))
                        {
                            status = recordset.Fields.Item("U_Status").Value;
                        }
                        // Allowed choices by stored status: NS and SC give NS, SC, RL, FI. RL
                        // gives the same plus ST. ST and FI give ST, FI, CL. CL gives FI and CL.
                        // Any other value, including null, matches no case, so no code is added
                        // after ClearComboBox.
                        switch (status)
                        {
                            case "NS":
                                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                                comboBox.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                                comboBox.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                break;

                            case "SC":
                                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                                comboBox.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                                comboBox.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                break;

                            case "RL":
                                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                                comboBox.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                                comboBox.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                break;

                            case "ST":
                                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                comboBox.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                                break;

                            case "FI":
                                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                comboBox.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                                break;

                            case "CL":
                                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                comboBox.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                                break;
                        }
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the status combo of one row in the Operation matrix. It is called before the combo
        /// is used, so the list matches that row. A Row of 0 or less returns at once, before any
        /// freeze, so there is nothing to unfreeze.
        /// </summary>
        private void FillValedValuesToOperationBefore(Form form, PItemEvent itemEvent)
        {
            if (itemEvent.Row <= 0)
                return;
            // Freeze is called before try, and every later return is inside the try, so each exit
            // path reaches Freeze(false).
            form.Freeze(true);
            try
            {
            var comboBox = (ComboBox)(form.Items.Item("Operation").Specific as Matrix).GetCellSpecific("U_Status", itemEvent.Row);
            ClearComboBox(comboBox);
            // In add mode nothing is stored yet, so all four operation codes are offered without a
            // query. The return still runs the finally block.
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                return;
            }

            var operationDBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");

            // Matrix rows are numbered from 1 but DBDataSource offsets start at 0. For example,
            // Row 3 reads offset 2.
            var mor = (string)operationDBDataSource.GetValue("DocEntry", itemEvent.Row - 1).Trim();
            // An empty DocEntry means this row has not been saved yet, so it gets the same four
            // choices as add mode.
            if (string.IsNullOrEmpty(mor))
            {
                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                return;
            }
            var lineNum = (string)operationDBDataSource.GetValue("U_LineNum", itemEvent.Row - 1).Trim();
            var operFromCode = (string)operationDBDataSource.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_MOR12";
            queryManager.SetSimpleResultFields("U_Status");
            // The order of the where fields must match the order of the values passed to
            // ExecuteSimpleParameters below: mor, lineNum, operFromCode.
            queryManager.SetSimpleWhereFields("DocEntry", "U_LineNum", "U_OprCode");
            String status = null;
            using (var recordset = queryManager.ExecuteSimpleParameters("", mor, lineNum, operFromCode))
            {
                status = recordset.Fields.Item("U_Status").Value;
            }
            // NS and any unrecognised value allow all four codes. ST and HO allow ST, HO and FI.
            // FI allows only FI, so a finished operation cannot be moved back to another status
            // here.
            switch (status)
            {
                case "NS":
                    comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;

                case "ST":
                case "HO":
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;
                case "FI":
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;
                default:
                    comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;
            }
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
