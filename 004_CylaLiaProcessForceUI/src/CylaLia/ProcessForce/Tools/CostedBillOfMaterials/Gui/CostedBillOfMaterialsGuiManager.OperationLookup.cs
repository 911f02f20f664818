/*
 * Finds routings, operations and nested bills of materials by GUID inside a costed
 * bill-of-materials tree, builds the SAP Business One form data table's column layout, and turns
 * routing, operation and resource nodes into row dictionaries keyed by column name. The lookups
 * search a bill's own routings first and then recurse into raw materials whose runtime type is
 * exactly BillOfMaterials. GetDataTableColumnsXml adds one text column per depth level, named
 * LevelN, and InitializeDataTableColumns loads that layout into the "DataDt" table. Each
 * GetRowData writes the node code under the key returned by GetLevelRelatedColumnId, so that key
 * names one of those generated columns only when level lies between 1 and DepthLevel. Cost figures
 * are either computed from batch size, yield and parent quantity and multiplied by parentQty, or
 * read as static values, depending on isDynamic.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Depth-first search: every operation of this bill's routings is checked before any
        /// sub-bill is entered, so a match at an outer level wins over a deeper one. Returns null
        /// when no operation anywhere in the tree has the GUID.
        /// </summary>
        private API.DynamicCosting.CostedBillOfMaterials.Data.Operation GetOperationByGuid(string guid, API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials billOfMaterials)
        {
            foreach (var routing in billOfMaterials.Routings)
            {
                foreach (var operation in routing.Operations)
                {
                    if (operation.Guid == guid)
                    {
                        return operation;
                    }
                }
            }

            foreach (var rawMaterial in billOfMaterials.RawMaterials)
            {
                // The exact type comparison means a raw material whose type only derives from
                // BillOfMaterials is not searched.
                if (rawMaterial.GetType() == typeof(API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials))
                {
                    var subBillOfMaterials = (API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials)rawMaterial;
                    var operation = GetOperationByGuid(guid, subBillOfMaterials);

                    if (operation != null)
                    {
                        return operation;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search order and null result as GetOperationByGuid, but matching routing GUIDs
        /// instead of operation GUIDs.
        /// </summary>
        private API.DynamicCosting.CostedBillOfMaterials.Data.Routing GetRoutingByGuid(string guid, API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials billOfMaterials)
        {
            foreach (var routing in billOfMaterials.Routings)
            {
                if (routing.Guid == guid)
                {
                    return routing;
                }
            }

            foreach (var rawMaterial in billOfMaterials.RawMaterials)
            {
                if (rawMaterial.GetType() == typeof(API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials))
                {
                    var subBillOfMaterials = (API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials)rawMaterial;
                    var routing = GetRoutingByGuid(guid, subBillOfMaterials);

                    if (routing != null)
                    {
                        return routing;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The result comes back through found, which is left untouched when nothing matches, so
        /// callers must initialise it before the call. Only nested bills are compared; the GUID of
        /// the bill passed in is never checked.
        /// </summary>
        private void GetBillOfMaterialsByGuid(string guid, API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials billOfMaterials, ref API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials found)
        {
            foreach (var rawMaterial in billOfMaterials.RawMaterials)
            {
                if (rawMaterial.GetType() == typeof(API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials))
                {
                    var subBillOfMaterials = (API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials)rawMaterial;

                    if (subBillOfMaterials.Guid == guid)
                    {
                        found = subBillOfMaterials;
                        return;
                    }
                    else
                    {
                        // After a recursive call the loop moves on to the next sibling, so if the
                        // same GUID occurs more than once, a later match in traversal order
                        // overwrites an earlier one.
                        GetBillOfMaterialsByGuid(guid, subBillOfMaterials, ref found);
                    }
                }
            }
        }

        /// <summary>
        /// Example: with DepthLevel 3 the loop yields Column elements Level1, Level2 and Level3, in
        /// that order, placed into the standard column template. A DepthLevel of 0 or less adds no
        /// level columns.
        /// </summary>
        private string GetDataTableColumnsXml()
        {
            // The standard-column XML is used as a format string, and the generated level columns
            // replace its {0} placeholder.
            var dataTableStandardColumns = XmlData.DataTableStandardColumns;
            var toInserTemplate = "<Column Uid=\"Level{0}\" Type=\"1\" MaxLength=\"255\" />";
            var levelColumns = "";

            for (int i = 1; i <= DepthLevel; i++)
            {
                levelColumns += String.Format(toInserTemplate, i);
            }

            return String.Format(dataTableStandardColumns, levelColumns);
        }

        internal void InitializeDataTableColumns()
        {
            SAPbouiCOM.DataSource dataSource;
            SAPbouiCOM.DataTables dataTables;
            SAPbouiCOM.DataTable dataTable;

            string emptyDataTable;
            string dataTableXml;

            dataSource = Form.DataSources;
            dataTables = dataSource.DataTables;
            dataTable = dataTables.Item("DataDt");

            try
            {
                // Clearing the table first and reading it back gives XML with an empty column list
                // for the Replace to target. If the serialized XML does not contain the exact text
                // "<Columns/>", Replace changes nothing and the table is reloaded without the new
                // columns.
                dataTable.Clear();
                emptyDataTable = dataTable.GetAsXML();
                dataTableXml = GetDataTableColumnsXml();
                emptyDataTable = emptyDataTable.Replace("<Columns/>", String.Format("<Columns>{0}</Columns>", dataTableXml));
                dataTable.LoadFromXML(emptyDataTable);
            }
            finally
            {
                // The COM wrappers are released in reverse order of acquisition, even when
                // clearing or loading throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        private string GetFormattedItemCode(string itemCode)
        {
            // The not-expandable prefix is written twice before the item code.
            return String.Format("{0}{0}{1}", NotExpandableRowPrefix, itemCode);
        }

        private string GetFormattedBillOfMaterialsCode(string itemCode, bool isCollapsed)
        {
            // The prefix reflects the node's collapsed state, so the visible code shows whether
            // the row is expanded or collapsed.
            return String.Format("{0}{1}", isCollapsed ? CollapsedRowPrefix : ExpandedRowPrefix, itemCode);
        }

        private string GetLevelRelatedColumnId(int level)
        {
            return String.Format("Level{0}", level);
        }

        /// <summary>
        /// Infinity and NaN are shown as 0 instead of being formatted. The flag selects between the
        /// price and the quantity decimal format and number format.
        /// </summary>
        private string ConvertToDataTablePriceString(double value, bool isPrice)
        {
            if (double.IsInfinity(value) || double.IsNaN(value))
            {
                value = 0;
            }

            if (isPrice)
            {
                return value.ToString(PriceDecimalFormat, PriceNumberFormat);
            }
            else
            {
                return value.ToString(QuantityDecimalFormat, QuantityNumberFormat);
            }
        }

        /// <summary>
        /// RowNo is stored 1-based, so a rowNo of 0 is written as "1". The flags are stored as "Y"
        /// or "N".
        /// </summary>
        private Dictionary<string, string> GetRowData(API.DynamicCosting.CostedBillOfMaterials.Data.Routing routing, int rowNo, int level
            , double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var routingData = new Dictionary<string, string>();

            routingData.Add("RowNo", (rowNo + 1).ToString());
            routingData.Add("Collapsed", routing.IsCollapsed ? "Y" : "N");
            routingData.Add("Hidden", routing.IsHidden ? "Y" : "N");

            routingData.Add("Guid", routing.Guid);
            routingData.Add("ParGuid", routing.ParentGuid);

            routingData.Add("Type", API.DynamicCosting.CostedBillOfMaterials.Data.ItemType.Routing.ToString());

            // The code is written only into the column for this node's level, so the row's depth
            // in the grid is given by which Level column holds it. The other level keys are absent
            // from the dictionary.
            routingData.Add(GetLevelRelatedColumnId(level), GetFormattedBillOfMaterialsCode(routing.RoutingCode, routing.IsCollapsed));

            routingData.Add("ItemCode", routing.RoutingCode);
            routingData.Add("ItemName", routing.RoutingName);

            // In dynamic mode the value returned for the given batch size, yield and parent
            // quantity is then multiplied by parentQty, so a returned 2.5 with parentQty 4 is
            // shown as 10. Static values are not scaled.
            if (isDynamic)
            {
                routingData.Add("AtlRes", ConvertToDataTablePriceString((routing.GetAtlResourceCosts(batchSize, yield, parentQty, isDynamic) * parentQty), true));
                routingData.Add("AtlFix", ConvertToDataTablePriceString((routing.GetAtlFixedOverHeadCosts(batchSize, yield, parentQty, isDynamic) * parentQty), true));
                routingData.Add("AtlVar", ConvertToDataTablePriceString((routing.GetAtlVariableOverHeadCosts(batchSize, yield, parentQty, isDynamic) * parentQty), true));
            }
            else
            {
                routingData.Add("AtlRes", ConvertToDataTablePriceString(routing.GetStaticAtlResourceCosts(), true));
                routingData.Add("AtlFix", ConvertToDataTablePriceString(routing.GetStaticAtlFixedOverHeadCosts(), true));
                routingData.Add("AtlVar", ConvertToDataTablePriceString(routing.GetStaticAtlVariableOverHeadCosts(), true));
            }

            return routingData;
        }

        /// <summary>
        /// Builds the same keys as the routing overload. The name is prefixed with the sequence in
        /// brackets, so sequence 10 and name Cut give "[10] Cut".
        /// </summary>
        private Dictionary<string, string> GetRowData(API.DynamicCosting.CostedBillOfMaterials.Data.Operation operation, int rowNo, int level
            , double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var operationData = new Dictionary<string, string>();

            operationData.Add("RowNo", (rowNo + 1).ToString());
            operationData.Add("Collapsed", operation.IsCollapsed ? "Y" : "N");
            operationData.Add("Hidden", operation.IsHidden ? "Y" : "N");

            operationData.Add("Guid", operation.Guid);
            operationData.Add("ParGuid", operation.ParentGuid);

            operationData.Add("Type", API.DynamicCosting.CostedBillOfMaterials.Data.ItemType.Operation.ToString());

            operationData.Add(GetLevelRelatedColumnId(level), GetFormattedBillOfMaterialsCode(operation.OperationCode, operation.IsCollapsed));

            operationData.Add("ItemCode", operation.OperationCode);
            operationData.Add("ItemName", String.Format("[{0}] {1}", operation.Sequence, operation.OperationName));

            // Dynamic operation costs are scaled by parentQty in the same way as routing costs.
            if (isDynamic)
            {
                operationData.Add("AtlRes", ConvertToDataTablePriceString((operation.GetAtlResourceCosts(batchSize, yield, parentQty, isDynamic) * parentQty), true));
                operationData.Add("AtlFix", ConvertToDataTablePriceString((operation.GetAtlFixedOverHeadCosts(batchSize, yield, parentQty, isDynamic) * parentQty), true));
                operationData.Add("AtlVar", ConvertToDataTablePriceString((operation.GetAtlVariableOverHeadCosts(batchSize, yield, parentQty, isDynamic) * parentQty), true));
            }
            else
            {
                operationData.Add("AtlRes", ConvertToDataTablePriceString(operation.GetStaticAtlResourceCosts(), true));
                operationData.Add("AtlFix", ConvertToDataTablePriceString(operation.GetStaticAtlFixedOverHeadCosts(), true));
                operationData.Add("AtlVar", ConvertToDataTablePriceString(operation.GetStaticAtlVariableOverHeadCosts(), true));
            }

            return operationData;
        }

        /// <summary>
        /// Unlike the other overloads, the resource's dynamic cost methods also receive the owning
        /// operation, and the row gets an empty Quantity entry.
        /// </summary>
        private Dictionary<string, string> GetRowData(API.DynamicCosting.CostedBillOfMaterials.Data.Resource resource, API.DynamicCosting.CostedBillOfMaterials.Data.Operation operation, int rowNo, int level
            , double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var resourceData = new Dictionary<string, string>();

            resourceData.Add("RowNo", (rowNo + 1).ToString());
            resourceData.Add("Collapsed", resource.IsCollapsed ? "Y" : "N");
            resourceData.Add("Hidden", resource.IsHidden ? "Y" : "N");

            resourceData.Add("Guid", resource.Guid);
            resourceData.Add("ParGuid", resource.ParentGuid);

            resourceData.Add("Type", API.DynamicCosting.CostedBillOfMaterials.Data.ItemType.Resource.ToString());

            resourceData.Add(GetLevelRelatedColumnId(level), GetFormattedBillOfMaterialsCode(resource.ResourceCode, resource.IsCollapsed));

            resourceData.Add("ItemCode", resource.ResourceCode);
            resourceData.Add("ItemName", resource.ResourceName);

            // The resource cost is worked out once before the branch and reused by both branches.
            // Only the dynamic value is multiplied by parentQty.
            var resourceCosts = isDynamic ? (resource.GetAtlResourceCosts(batchSize, operation, yield, parentQty, isDynamic) * parentQty)
                : resource.GetStaticAtlResourceCosts();

            resourceData.Add("Quantity", "");

            if (isDynamic)
            {
                resourceData.Add("AtlRes", ConvertToDataTablePriceString(resourceCosts, true));
                // The fixed and variable overhead costs follow the same rule: they are computed
                // with the operation and multiplied by parentQty.
                resourceData.Add("AtlFix", ConvertToDataTablePriceString((resource.GetAtlFixedOverHeadCosts(batchSize, operation, yield, parentQty, isDynamic) * parentQty), true));
                resourceData.Add("AtlVar", ConvertToDataTablePriceString((resource.GetAtlVariableOverHeadCosts(batchSize, operation, yield, parentQty, isDynamic) * parentQty), true));
            }
            else
            {

                resourceData.Add("AtlRes", ConvertToDataTablePriceString(resourceCosts, true));
                resourceData.Add("AtlFix", ConvertToDataTablePriceString(resource.GetStaticAtlFixedOverHeadCosts(), true));
                resourceData.Add("AtlVar", ConvertToDataTablePriceString(resource.GetStaticAtlVariableOverHeadCosts(), true));
            }

            return resourceData;
        }
    }
}
