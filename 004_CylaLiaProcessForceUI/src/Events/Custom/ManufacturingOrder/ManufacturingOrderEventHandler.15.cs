/*
 * Sets which cells of a manufacturing order's resource grid can be edited, row by row, after the
 * grid has been filled. The two methods share one pattern. Each stores the form's unique ID in the
 * shared formUid field. Each then loops over the grid rows and maps column names to grid positions
 * through ResourceColumnsIndexes. The older variant decides editability from the grid's own
 * DataTable values and the selected operation's status. The static variant decides it from the
 * manufacturing order model's routing operation resources, after receipted quantities are loaded
 * onto that model.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using SAPItemEvent = SAPbouiCOM.ItemEvent;
using CylaLia.Core;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Service;
using CylaLia.ProcessForce.UI.EventFilters;
using CylaLia.ProcessForce.UI.Utils;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Dialogs;
using CylaLia.ProcessForce.API.Enumerators;
using System.Collections.Generic;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.BO;
using CylaLia.ProcessForce.API.Tools.Helpers;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.LockManager;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.AddOnForms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Execution.Routing;
using CylaLia.Core.License;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Scheduling.SchedulableResourceCalendar;
using CylaLia.ProcessForce.API.Settings;
using CylaLia.ProcessForce.UI.Events.Custom.Common;
using CylaLia.ProcessForce.API.MapperResultSets;
using CylaLia.ProcessForce.UI.Events.Custom.ItemMaster;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Decides editability from the grid's data alone. If the selected operation's status is
        /// anything other than NS, every listed column on every row is locked. Otherwise each row
        /// is handled by its U_RscType and U_HasCycles values. SetCellEditable is given i + 1, one
        /// higher than the DataTable row index i used by GetValue.
        /// </summary>
        private void VisualisationResourceGridOLD(Form frm, Grid grd)
        {
            formUid = frm.UniqueID;
            // Columns whose editability this method controls; any column not listed here is never
            // touched.
            string[] _cantChangeIfNoCycle =
            {
                "U_RscCode", //RscCode
                "RresourceName", //Description
                "U_MachineCode",
                "U_NrOfResources",
                "U_HasCycles",
                "U_CycleCap",
                "U_QueueTime", //Queue Time
                "U_QueueRate", //Queue Rate
                "U_SetupTime", //Setup Time
                "U_SetupRate", //Setup Rate
                "U_RunTime", //Run Time
                "U_RunRate", //Run Rate
                "U_StockTime", //Stock Time
                "U_StockRate", //Stock Rate
            };

            // Columns that are locked for rows of type "T"; U_MachineCode is later re-enabled for
            // those rows.
            string[] _cantChangeIfMachine =
            {
                "U_QueueTime", //Queue Time
                "U_SetupTime", //Setup Time
                "U_RunTime", //Run Time
                "U_StockTime", //Stock Time
                "U_RunRate", //Run Rate
                "U_SetupRate", //Setup Rate
                "U_StockRate", //Stock Rate
                "U_QueueRate", //Queue Rate
                "U_HasCycles",
                "U_NrOfResources",
                "U_CycleCap",
                "U_MachineCode"
            };
            // An empty grid has no rows to configure, and GetSelectedOperationStatus is never
            // called for it.
            if (grd.Rows.Count == 0)
                return;

            string status = GetSelectedOperationStatus(frm, grd);
            var commonSetting = grd.CommonSetting;

            if (status != API.Enumerators.ProdOrderStatusType.NS.ToString())
            {
                int grdRowCount = grd.Rows.Count;
                for (int i = 0; i < grdRowCount; i++)
                {
                    var aaa = _cantChangeIfNoCycle;
                    foreach (var column in aaa)
                    {
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes[column], false);
                    }
                }
                return;
            }
            DataTable tbl = grd.DataTable;
            int rowCount = grd.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                // For a "T" row, only the listed columns that are absent from _cantChangeIfMachine
                // stay editable. That leaves U_RscCode and RresourceName editable, and every time,
                // rate, cycle and count column locked.
                if (tbl.GetValue("U_RscType", i) == "T")
                {
                    foreach (var col in _cantChangeIfNoCycle)
                    {
                        bool editable = !(_cantChangeIfMachine.Contains(col));
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes[col], editable); //value col  
                    }
                    // U_MachineCode appears in both arrays, so the loop above locks it; this call
                    // must come after the loop to re-enable it.
                    commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_MachineCode"], true); //value col  
                    // Skips the cycle handling below, so "T" rows never have U_CycleCap decided by
                    // U_HasCycles.
                    continue;
                }

                // Only the exact value "Y" counts as having cycles; any other value leaves the
                // cycle capacity column locked.
                var hasCycels = tbl.GetValue("U_HasCycles", i) == "Y";

                foreach (var col in _cantChangeIfNoCycle)
                {
                    commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes[col], true); //value col 
                }

                // Runs after the loop has made every listed column editable, so it overrides that
                // setting for U_CycleCap only.
                commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_CycleCap"], hasCycels); //value col 
                commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_MachineCode"], false); //value col 
            }

        }
        /// <summary>
        /// Decides editability from the order model rather than the grid text. Each grid row is
        /// matched to a model resource by U_LineNum. Inactive resources are fully locked. Machine
        /// resources keep only their identity and issue type columns editable. Resources that
        /// already have receipted quantity cannot change code, name or issue type.
        /// </summary>
        private static void VisualisationResourceGrid(Form frm, Grid grd, IManufacturingOrder mor)
        {
            formUid = frm.UniqueID;
            // Same column set as the older variant plus U_IssueType, which is used by the
            // receipted quantity rule further down.
            string[] _cantChangeIfNoCycle =
            {
                "U_RscCode", //RscCode
                "RresourceName", //Description
                "U_MachineCode",
                "U_NrOfResources",
                "U_HasCycles",
                "U_CycleCap",
                "U_QueueTime", //Queue Time
                "U_IssueType",
                "U_QueueRate", //Queue Rate

                "U_SetupTime", //Setup Time
                "U_SetupRate", //Setup Rate
                "U_RunTime", //Run Time
                "U_RunRate", //Run Rate
                "U_StockTime", //Stock Time
                "U_StockRate", //Stock Rate
            };

            string[] _cantChangeIfMachine =
            {
                "U_QueueTime", //Queue Time
                "U_SetupTime", //Setup Time
                "U_RunTime", //Run Time
                "U_StockTime", //Stock Time
                "U_RunRate", //Run Rate
                "U_SetupRate", //Setup Rate
                "U_StockRate", //Stock Rate
                "U_QueueRate", //Queue Rate
                "U_HasCycles",
                "U_NrOfResources",
                "U_CycleCap",
                "U_MachineCode"
            };



            if (grd.Rows.Count == 0)
                return;

            // Fills ReceiptedQuantity on the order's resources, which the check near the end of
            // the loop reads; mor is passed by reference.
            ScheduleManager.FillReceiptedQtyOnMor(ref mor);
            var commonSetting = grd.CommonSetting;
            DataTable tbl = grd.DataTable;

            int rowCount = grd.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                var lineNum = tbl.GetValue("U_LineNum", i);

                IManufacturingOrderRoutingOperationResources modelResurce;
                // Looks up the model resource for this row by its line number; the first resource
                // with a matching U_LineNum is used.
                modelResurce = mor.RoutingOperationResources.FirstOrDefault(p => p.U_LineNum == lineNum);

                // An inactive resource has every listed column locked, whatever its type or
                // receipts.
                if (modelResurce.U_Active == YesNoType.ynNo)
                {
                    foreach (var column in _cantChangeIfNoCycle)
                    {
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes[column], false);
                    }
                }
                else
                {
                    foreach (var col in _cantChangeIfNoCycle)
                    {
                        // For example, on a Machine row U_RunTime gives false, while U_IssueType
                        // gives true because it is not in _cantChangeIfMachine; on any other row
                        // type every listed column gives true.
                        bool editable = modelResurce.U_RscType != ResourceType.Machine || !(_cantChangeIfMachine.Contains(col));
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes[col], editable); //value col   
                    }

                    if (modelResurce.U_RscType == ResourceType.Machine)
                    {
                        // Reopens U_MachineCode on Machine rows, since the loop above locked it
                        // along with the rest of the machine list.
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_MachineCode"], true); //value col  
                    }
                    else
                    {

                        // For non-machine rows, cycle capacity is editable only when the resource
                        // has cycles enabled.
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_CycleCap"], modelResurce.U_HasCycles == YesNoType.ynYes); //value col  

                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_MachineCode"], false);
                    }

                    // Once any quantity has been receipted against the resource, it can no longer
                    // be swapped or have its issue type changed. This is applied last so it
                    // overrides the type-based settings above.
                    if ((modelResurce as ManufacturingOrderRoutingOperationResources).ReceiptedQuantity > 0)
                    {
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_RscCode"], false);
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["U_IssueType"], false);
                        commonSetting.SetCellEditable(i + 1, ResourceColumnsIndexes["RresourceName"], false);
                    }

                }

            }
        }
    }
}
