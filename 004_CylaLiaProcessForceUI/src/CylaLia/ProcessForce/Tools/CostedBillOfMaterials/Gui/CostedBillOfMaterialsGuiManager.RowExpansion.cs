/*
 * Toggles the expanded or collapsed state of the costed bill-of-materials node behind one row of
 * the form's DataDt grid table. The row's Type column picks the node kind, and its Guid column is
 * used to find the node in the model tree rooted at DataManager.Data. After a toggle the table's
 * rows are cleared. GetResourceByGuid does the resource lookup by walking that tree recursively.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Configuration;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using System;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Returns true only when a node was found, toggled and the rows cleared. It returns false
        /// for an out-of-range row, for -1, for an unhandled item type, or when no node matches the
        /// Guid.
        /// </summary>
        private bool CollapseOrExpandRow(int rowNo)
        {
            var dataSource = Form.DataSources;
            var dataTableS = dataSource.DataTables;
            var dataTable = dataTableS.Item("DataDt");
            var rows = dataTable.Rows;
            try
            {
                // The index is checked before any GetValue call, so an invalid row never reaches
                // the table.
                if (rowNo >= rows.Count || rowNo == -1)
                    return false;
                // The Type cell's string is converted to ItemType. Kinds other than the four
                // handled below fall through to the final false.
                var itemType = (ItemType)dataTable.GetValue("Type", rowNo).ToString();
                if(itemType == ItemType.SemiGood || itemType == ItemType.FinalGood)
                {
                    var guid = dataTable.GetValue("Guid", rowNo).ToString();
                    BillOfMaterials billOfMaterials = null;
                   
                    // The root bill is matched directly. Nested semi or final goods are searched
                    // for, and the result comes back through the ref argument, which stays null
                    // when nothing matches.
                    if (this.DataManager.Data.Guid == guid)
                    {
                        billOfMaterials = this.DataManager.Data;
                    } 
                    else
                    {
                        GetBillOfMaterialsByGuid(guid,this.DataManager.Data, ref billOfMaterials);
                    }

                    if(billOfMaterials != null)
                    {
                        if (billOfMaterials.IsCollapsed)
                            billOfMaterials.Expand();
                        else
                            billOfMaterials.Collapse();
                        // Clearing leaves DataDt empty, so the grid shows the new state only after
                        // the table is filled again from the model.
                        rows.Clear();
                        return true;
                    }
                    
                } else if (itemType == ItemType.Routing)
                {
                    var guid = dataTable.GetValue("Guid", rowNo).ToString();
                    Routing routing = GetRoutingByGuid(guid, this.DataManager.Data);

                    if(routing != null)
                    {
                        if (routing.IsCollapsed)
                            routing.Expand();
                        else
                            routing.Collapse();
                        rows.Clear();
                        return true;
                    }
                } 
                else if(itemType == ItemType.Operation)
                {
                    var guid = dataTable.GetValue("Guid", rowNo).ToString();
                    Operation operation = GetOperationByGuid(guid, this.DataManager.Data);

                    if (operation != null)
                    {
                        if (operation.IsCollapsed)
                            operation.Expand();
                        else
                            operation.Collapse();
                        rows.Clear();
                        return true;
                    }
                }
                else if (itemType == ItemType.Resource)
                {
                    var guid = dataTable.GetValue("Guid", rowNo).ToString();
                    Resource resource = GetResourceByGuid(guid, this.DataManager.Data);

                    if (resource != null)
                    {
                        // Resources flip the flag directly instead of calling Expand or Collapse
                        // as the other kinds do.
                        resource.IsCollapsed = !resource.IsCollapsed;
                        rows.Clear();
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns, and releases the COM wrappers
                // in the reverse order they were obtained.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTableS);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Depth-first search that checks this bill's own routing, operation and resource chain
        /// first. It then recurses into each raw material that is itself a bill, and returns the
        /// first match or null.
        /// </summary>
        private Resource GetResourceByGuid(string guid,
            BillOfMaterials billOfMaterials)
        {
            foreach (var routing in billOfMaterials.Routings)
            {
                foreach (var operation in routing.Operations)
                {
                    foreach (var resource in operation.Resources)
                    {
                        if (resource.Guid == guid)
                            return resource;
                    }
                }
            }

            foreach (dynamic itemData in billOfMaterials.RawMaterials)
            {
                // The exact type comparison means an item whose type derives from BillOfMaterials
                // is not searched.
                if (itemData.GetType() == typeof(BillOfMaterials))
                {
                    BillOfMaterials semiGood = itemData;
                    var resource = GetResourceByGuid(guid, semiGood);
                    if (resource != null)
                        return resource;
                }
            }

            return null;
        }
    }
}
