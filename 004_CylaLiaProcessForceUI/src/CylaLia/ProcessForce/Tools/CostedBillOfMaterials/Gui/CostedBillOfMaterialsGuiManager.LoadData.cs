/*
 * Flattens a costed bill of materials tree, depth first, into a string of data-table row XML with
 * one row per visible item. LoadData first emits a bill's raw materials, expanding nested bills in
 * place. It then emits the bill's coproducts and scrap, and finally one routing with its
 * operations, resources and resource cost rows. The ref parameters level, xml and rowNo are shared
 * across the recursion: each emitted row takes the current rowNo and increments it, and level
 * tracks indentation depth. Hidden rows are omitted along with their whole subtree, while
 * Collapsed rows are kept but their children are not emitted.
 */
using CylaLia.Core.UI.WinForm;
using CylaLia.Core.UI.WinForm.DataBrowser.DataTableExtensions;
using CylaLia.Core.UI.WinForm.DataBrowser.Enums;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DynamicCosting;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.CostAccounting;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Data;
using PostSharp.Patterns.Diagnostics;
using System.Collections;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Appends rows for one bill to xml. parentQty is the quantity multiplier accumulated from
        /// enclosing bills and goes to material, coproduct and scrap rows, while routing rows get a
        /// batch size, the bill quantity and the yield instead. switchRouting and routingCode apply
        /// only to this call, because nested bills are loaded with switchRouting false and so show
        /// their roll-up default routing.
        /// </summary>
        private void LoadData(ref int level, API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials billOfMaterials, bool useFinalGoodBatchSize, double finalGoodBatchSize, ref string xml, ref int rowNo, bool switchRouting, string routingCode, bool isDynamic, double parentQty = 1)
        {
            foreach (var material in billOfMaterials.RawMaterials)
            {
                // The exact type comparison means an item whose runtime type is a subclass of
                // RawMaterial or of the bill type matches neither branch and produces no row.
                if (material.GetType() == typeof(RawMaterial))
                {
                    var rawMaterial = (RawMaterial)material;
                    var rowData = GetRowData(rawMaterial, rowNo, level, parentQty);
                    // A hidden item consumes no row number, so row numbers stay contiguous over
                    // the emitted rows.
                    if (rowData["Hidden"] != "Y")
                    {
                        xml += GetDataTableRowXml(rowData);
                        rowNo++;
                    }
                }
                else if (material.GetType() == typeof(API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials))
                {
                    var rawMaterial = (API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials)material;
                    var rowData = GetRowData(rawMaterial, rowNo, level, parentQty);
                    if (rowData["Hidden"] != "Y")
                    {
                        xml += GetDataTableRowXml(rowData);
                        rowNo++;
                        // A collapsed nested bill still shows its own row, but none of its
                        // materials, coproducts, scrap or routings.
                        if (rowData["Collapsed"] != "Y")
                        {
                            // The recursive call ends by decrementing level, which undoes this
                            // increment for the next sibling. Child quantities scale by this
                            // bill's quantity: with parentQty 2 and a nested quantity of 3, the
                            // nested bill's rows get 6.
                            ++level;
                            LoadData(ref level, rawMaterial, useFinalGoodBatchSize, finalGoodBatchSize, ref xml, ref rowNo, false, "", isDynamic, parentQty * rawMaterial.Quantity);
                        }
                    }

                }
            }
            foreach (var coproduct in billOfMaterials.Coproducts)
            {
                // rowData is dynamic, so the GetRowData overload is chosen from the coproduct's
                // runtime type. Coproducts that are bills get a single row and are never expanded.
                dynamic rowData = coproduct.GetType() != typeof(API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials) ? GetRowData(coproduct, rowNo, level, parentQty) : GetCoproductBoMRowData(coproduct, rowNo, level, parentQty);
                if (rowData["Hidden"] != "Y")
                {
                    xml += GetDataTableRowXml(rowData);
                    rowNo++;
                }
            }
            foreach (var scrap in billOfMaterials.Scrap)
            {
                // As with coproducts, scrap that is a bill gets one row from GetScrapBoMRowData
                // and no children.
                dynamic rowData = scrap.GetType() != typeof(API.DynamicCosting.CostedBillOfMaterials.Data.BillOfMaterials) ? GetRowData(scrap, rowNo, level, parentQty) : GetScrapBoMRowData(scrap, rowNo, level, parentQty);
                if (rowData["Hidden"] != "Y")
                {
                    xml += GetDataTableRowXml(rowData);
                    rowNo++;
                }
            }
            foreach (Routing route in billOfMaterials.Routings)
            {
                // With switchRouting set, only routings whose code equals routingCode are shown;
                // otherwise only those flagged as the roll-up default. Every routing that matches
                // is emitted, not just the first.
                if (switchRouting)
                {
                    if (route.RoutingCode != routingCode)
                        continue;
                }
                else if (!route.IsRollUpDefault)
                {
                    continue;
                }

                // The batch size is finalGoodBatchSize when useFinalGoodBatchSize is set, for this
                // bill and every nested one; otherwise it is this bill's own BatchSize. parentQty
                // is not passed to routing rows.
                var routeData = GetRowData(
                    route,
                    rowNo,
                    level,
                    useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize,
                    billOfMaterials.Quantity,
                    billOfMaterials.Yield,
                    isDynamic);
                if (routeData["Hidden"] != "Y")
                {
                    xml = xml + GetDataTableRowXml(routeData);
                    rowNo += 1;
                    if (routeData["Collapsed"] != "Y")
                    {
                        // Operations sit one level below the route and resources two levels below;
                        // the decrements after each loop restore the route's level.
                        level += 1;
                        // Casting to IEnumerable makes the foreach cast each element to Operation
                        // at runtime.
                        foreach (API.DynamicCosting.CostedBillOfMaterials.Data.Operation operation in (IEnumerable)route.Operations)
                        {
                            var operationData = GetRowData(
                                operation,
                                rowNo,
                                level,
                                useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize,
                                billOfMaterials.Quantity,
                                billOfMaterials.Yield,
                                isDynamic);
                            if (operationData["Hidden"] != "Y")
                            {
                                xml = xml + GetDataTableRowXml(operationData);
                                rowNo += 1;
                                if (operationData["Collapsed"] != "Y")
                                {
                                    ++level;
                                    foreach (CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data.Resource resource in operation.Resources)
                                    {
                                        var resourceData = GetRowData(
                                            resource,
                                            operation,
                                            rowNo,
                                            level,
                                            useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize,
                                            billOfMaterials.Quantity,
                                            billOfMaterials.Yield,
                                            isDynamic);
                                        if (resourceData["Hidden"] != "Y")
                                        {
                                            xml = xml + GetDataTableRowXml(resourceData);
                                            rowNo += 1;
                                            if (resourceData["Collapsed"] != "Y")
                                            {
                                                // An expanded resource gets four fixed rows in
                                                // order: queue, setup, run and stock. These rows
                                                // have no Hidden check and no level argument, and
                                                // each takes the next row number.
                                                xml = xml + GetDataTableRowXml(GetRowQueueData(resource, operation, rowNo, useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize, billOfMaterials.Quantity, billOfMaterials.Yield, isDynamic));
                                                rowNo += 1;
                                                xml = xml + GetDataTableRowXml(GetRowSetupData(resource, operation, rowNo, useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize, billOfMaterials.Quantity, billOfMaterials.Yield, isDynamic));
                                                rowNo += 1;
                                                xml = xml + GetDataTableRowXml(GetRowRunData(resource, operation, rowNo, useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize, billOfMaterials.Quantity, billOfMaterials.Yield, isDynamic));
                                                rowNo += 1;
                                                xml = xml + GetDataTableRowXml(GetRowStockData(resource, operation, rowNo, useFinalGoodBatchSize ? finalGoodBatchSize : billOfMaterials.BatchSize, billOfMaterials.Quantity, billOfMaterials.Yield, isDynamic));
                                                rowNo += 1;
                                            }
                                        }
                                    }
                                    // Undoes the increment made before the resources loop.
                                    --level;
                                }
                            }
                        }
                        --level;
                    }
                }
            }
            // Balances the increment a caller makes before recursing. For the outermost call,
            // level ends one lower than the value passed in.
            --level;
        }
    }
}
