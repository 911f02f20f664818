/*
 * Sets which cells of a manufacturing order's resource grid can be edited, and offers helpers that
 * find grid column positions and read an operation's status. VisualisationResourceGrid walks the
 * grid's data table row by row. It locks inactive rows and opens the cells of active rows
 * according to the resource type. When the order status is ST, FI or CL, it also locks identity
 * columns on lines that already have a receipted quantity above zero. Column positions come from
 * ResourceColumnsIndexes, which must hold a 1-based entry for every column ID named here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using CylaLia.ProcessForce.API.Utils;

using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License;

using CylaLia.ProcessForce.UI.ChoosFormFromListUtils;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Exceptions.Unhandled;

using CylaLia.ProcessForce.UI.Events.ModalForms.WorkCenterCalendarForm;
using CylaLia.ProcessForce.API.Code;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API.Models.UDO;
using SAPbobsCOM;
using static CylaLia.ProcessForce.API.Queries.Query;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        private static void VisualisationResourceGrid(Form frm, Grid grd, XDocument mor)
        {
            var drw = grd.DataTable;
            // Stored in the shared formUid before the empty-grid return, so it is set even when no
            // rows exist.
            formUid = frm.UniqueID;
            string[] actviveResourceReadOnly = new[] { "U_RscCode", "RresourceName", "U_MachineCode", "U_NrOfResources", "U_HasCycles", "U_CycleCap", "U_QueueTime", "U_IssueType", "U_QueueRate", "U_SetupTime", "U_SetupRate", "U_RunTime", "U_RunRate", "U_StockTime", "U_StockRate" };

            string[] ActiveResource = new string[] { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate", "U_QueueRate", "U_HasCycles", "U_NrOfResources", "U_CycleCap", "U_MachineCode" };

            if (grd.Rows.Count == 0)
            {
                return;
            }
            CommonSetting cs = grd.CommonSetting;
            Dictionary<int, double> dictReceipted = new Dictionary<int, double>();
            // In add or find mode the dictionary stays empty, so no receipt-based locks apply.
            if (frm.Mode != BoFormMode.fm_ADD_MODE && frm.Mode != BoFormMode.fm_FIND_MODE)
            {
                DBDataSource moDBDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                string moStatus = moDBDataSource.GetValue("U_Status", 0).Trim();
                if (new[] { "ST", "FI", "CL" }.Contains(moStatus))
                {
                    // int.Parse throws if DocEntry is blank or not numeric.
                    int moDocEntry = int.Parse(moDBDataSource.GetValue("DocEntry", 0).Trim());
                    using (var result = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GEtReceiptedQuantityForMOR(string.Empty, moDocEntry))
                    {
                        // Field 0 is read as the order line number and field 1 as its receipted
                        // quantity.
                        var moLineNumFld = result.Fields.Item(0);
                        var receiptedQuantityFld = result.Fields.Item(1);
                        for (int i = 0; i < result.RecordCount; i++)
                        {
                            int moLineNum = moLineNumFld.Value;
                            double receiptedQuantity = receiptedQuantityFld.Value;
                            // Add throws if the query returns the same line number twice.
                            dictReceipted.Add(moLineNum, receiptedQuantity);

                            // Without MoveNext every iteration would re-read the first record.
                            result.MoveNext();
                        }
                    }
                }
            }

            var resourceDefs = drw;
            var rowCount = grd.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                int lineNum = resourceDefs.GetValue("U_LineNum", i);
                // Any value other than exactly "Y", including an empty one, counts as inactive.
                if ((bool)(resourceDefs.GetValue("U_Active", i) != ("Y")))
                {
                    //lock fields otherwise its editable

                    foreach (string item in actviveResourceReadOnly)
                    {
                        // CommonSetting rows are 1-based while data table rows are 0-based, hence
                        // i + 1.
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes[item], false);
                    }
                }
                else
                {
                    dynamic rscType = resourceDefs.GetValue("U_RscType", i);

                    foreach (string item in actviveResourceReadOnly)
                    {
                        bool value = true;
                        // For type "T", columns listed in ActiveResource become read-only and the
                        // rest stay editable; for other types every listed column is editable.
                        // Example: on a "T" row U_RunTime is locked while U_RscCode stays open.
                        if ((bool)(rscType == "T"))
                        {
                            value = !ActiveResource.Contains(item);
                        }
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes[item], value);
                    }

                    // Overrides the loop above: a "T" row gets U_MachineCode back as editable,
                    // while other types lock it and open U_CycleCap only when U_HasCycles is "Y".
                    if ((bool)(rscType == ("T")))
                    {
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes["U_MachineCode"], true);
                    }
                    else
                    {
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes["U_CycleCap"], resourceDefs.GetValue("U_HasCycles", i) == "Y");
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes["U_MachineCode"], false);
                    }
                    // A line with receipts keeps its code, issue type and name fixed whatever its
                    // type.
                    if (
                       dictReceipted.ContainsKey(lineNum)
                       &&
                       dictReceipted[lineNum] > 0
                       )
                    {
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes["U_RscCode"], false);
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes["U_IssueType"], false);
                        cs.SetCellEditable(i + 1, ResourceColumnsIndexes["RresourceName"], false);
                    }
                }
            }
        }
        /// <summary>
        /// Takes the routing operation code from the first row of the resource grid and returns the
        /// trimmed status of the first matching MOR12 row. It returns an empty string when no row
        /// matches.
        /// </summary>
        private string GetSelectedOperationStatus(Form frm, Grid rscGrd)
        {
            var rscRow = rscGrd.DataTable;
            dynamic RtgOprCode = rscRow.GetValue("U_RtgOprCode", 0).ToString();
            var drw = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
            var status = string.Empty;
            for (int i = 0; i < drw.Size; i++)
            {
                var rtgOprCode = drw.GetValue("U_RtgOprCode", i).Trim();
                if (RtgOprCode == rtgOprCode)
                {
                    status = drw.GetValue("U_Status", i).Trim();
                    return status;
                }
            }

            return status;
        }

        /// <summary>
        /// Maps each column UniqueID to its 1-based position for use with CommonSetting. A
        /// duplicate ID would make Add throw.
        /// </summary>
        private static Dictionary<string, int> GetGridColumnPositions(Grid grd)
        {
            Dictionary<string, int> Columns = new Dictionary<string, int>();
            var gridColumns = grd.Columns;
            int colCount = gridColumns.Count;
            for (int i = 0; i < colCount; i++)
            {
                Columns.Add(gridColumns.Item(i).UniqueID, i + 1);
            }

            return Columns;
        }


        /// <summary>
        /// Returns the 1-based position of U_CycleCap, or 0 when the grid has no such column.
        /// </summary>
        private int GetCycleCapacityColumnNumber(Grid grid)
        {
            int gridColNumber = 1;
            foreach (GridColumn col in grid.Columns)
            {
                if (col.UniqueID.Equals("U_CycleCap"))
                {
                    return gridColNumber;
                }
                gridColNumber++;
            }
            return 0;
        }

        /// <summary>
        /// Anything except exactly "N", including an empty value, counts as checked. The cast fails
        /// if Value is not a string.
        /// </summary>
        private bool CyclesChecked(DataCell dataCell)
        {
            return ((string)dataCell.Value).Equals("N")
                                   ? false
                                   : true;
        }
    }
}
