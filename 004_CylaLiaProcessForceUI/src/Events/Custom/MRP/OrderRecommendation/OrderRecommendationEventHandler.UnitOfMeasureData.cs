/*
 * Fills the unit-of-measure columns of one row in the "OrdRecDT" data table behind the order
 * recommendation matrix. Both SetUnitOfMeasureData overloads read the row's item code ("7") and
 * unit group ("DefUnitGrp"), and get a default unit code from OrderRecommendationDataTransferer.
 * They then write back the unit code, its name, the quantity in that unit and the units-per-base
 * factor. The form overload takes the purchasing flag from its caller and reloads the matrix
 * afterwards. The data table overload derives the flag from the row's order type and reloads no
 * matrix. GetDefaultGroupCode reads the same group column as text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BusinessObjects.ManufacturingOrders;
using CylaLia.ProcessForce.BusinessObjects.MaterialRequirementPlanning;
using CylaLia.ProcessForce.BusinessObjects.MaterialRequirementPlanning.OrderRecommendation;
using CylaLia.ProcessForce.BusinessObjects.MaterialRequirementPlanning.OrderRecommendation.Enums;
using CylaLia.ProcessForce.BusinessObjects.ProductionRequests;
using CylaLia.ProcessForce.BusinessObjects.SalesOrders;
using CylaLia.ProcessForce.Tools.DataTransferers;
using System;
using System.Linq;
using SAPbobsCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Tools.Validators;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Column "5" receives the base quantity ("BaseUomQty") expressed in the chosen unit, and
        /// column "18" receives how many base units one chosen unit holds.
        /// </summary>
        private void SetUnitOfMeasureData(SAPbouiCOM.Form form, SAPbouiCOM.Matrix matrix, int rowNo, bool isPurchasingDocument)
        {
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.DataTables dts = ds.DataTables;
            SAPbouiCOM.DataTable dt = dts.Item("OrdRecDT");
            try
            {
                dynamic itemCode = dt.GetValue("7", rowNo);
                dynamic defaultUnitGroup = dt.GetValue("DefUnitGrp", rowNo);
                string uomCode = "";

                // An empty or "-1" group takes the plain path: the default unit is written with
                // factor 1.0, and the base quantity is copied unchanged.
                if (string.IsNullOrEmpty(defaultUnitGroup) || defaultUnitGroup == "-1")
                {
                    uomCode = OrderRecommendationDataTransferer.GetDefaultUnitOfMeasureCode(itemCode, isPurchasingDocument);
                    dt.SetValue("1470002016", rowNo, uomCode);
                    dt.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                    double UomQty = dt.GetValue("BaseUomQty", rowNo);
                    dt.SetValue("5", rowNo, UomQty);
                    dt.SetValue("18", rowNo, 1.0);
                }
                else
                {
                    uomCode = OrderRecommendationDataTransferer.GetDefaultUnitOfMeasureCode(itemCode, isPurchasingDocument);

                    if (isPurchasingDocument)
                    {
                        // The group is loaded by its code and searched for the default unit. If
                        // that unit is not in the group, nothing is written and the row keeps its
                        // earlier unit values.
                        UnitOfMeasureGroup ItemUnitOfMeasureGroup = new UnitOfMeasureGroup("", defaultUnitGroup);

                        ItemUnitOfMeasureGroup.Retrieve();
                        var itemUomListForSelectedGroup = ItemUnitOfMeasureGroup.UnitOfMeasures.Where(x => x.Code == uomCode);
                        var selectedUomForGroup = itemUomListForSelectedGroup.FirstOrDefault();

                        if (selectedUomForGroup != null)
                        {
                            dt.SetValue("1470002016", rowNo, uomCode);
                            dt.SetValue("4", rowNo, selectedUomForGroup.Name);
                            double UomQty = dt.GetValue("BaseUomQty", rowNo);
                            double baseQty = selectedUomForGroup.BaseQuantity;
                            // Example: a base quantity of 24 with a unit holding 12 base units
                            // writes 2 to "5" and 12 to "18".
                            dt.SetValue("5", rowNo, UomQty / baseQty);
                            dt.SetValue("18", rowNo, baseQty);
                        }
                    }
                    else
                    {
                        // A non-purchasing row with a group still gets the default unit at factor
                        // 1.0, and the group's conversion is ignored.
                        dt.SetValue("1470002016", rowNo, uomCode);
                        dt.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                        double UomQty = dt.GetValue("BaseUomQty", rowNo);
                        dt.SetValue("5", rowNo, UomQty);
                        dt.SetValue("18", rowNo, 1.0);
                    }
                }
                // The data table edits only show in the grid once the matrix is reloaded from its
                // data source.
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Released in the reverse order they were obtained, and in a finally block so that
                // a failing lookup does not leave COM references held.
                Core.DI.Tools.Memory.ReleaseComObject(dt);
                Core.DI.Tools.Memory.ReleaseComObject(dts);
                Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }
        private string GetDefaultGroupCode(SAPbouiCOM.Form form, int rowNo)
        {
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.DataTables dts = ds.DataTables;
            SAPbouiCOM.DataTable dt = dts.Item("OrdRecDT");
            try
            {
                // GetValue returns an object, so the group code is converted to text for callers.
                return dt.GetValue("DefUnitGrp", rowNo).ToString();
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dt);
                Core.DI.Tools.Memory.ReleaseComObject(dts);
                Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// This variant derives the purchasing flag instead of taking it. Manufacturing orders and
        /// inventory transfer requests use the plain unit path. Every other order type uses the
        /// group's conversion. The same flag is passed to GetDefaultUnitOfMeasureCode.
        /// </summary>
        private void SetUnitOfMeasureData(SAPbouiCOM.DataTable dataTable, int rowNo)
        {
            var orderType = GetOrderType(dataTable, rowNo);
            bool copyAdditionalGroupInfo = !new[]
            {
                OrderType.ManufacturingOrder,
                OrderType.InventoryTransferRequest
            }.Contains(orderType);

            dynamic itemCode = dataTable.GetValue("7", rowNo);
            dynamic prefUomGroup = dataTable.GetValue("DefUnitGrp", rowNo);
            string uomCode = "";
            // The values are dynamic, so the empty and "-1" checks are resolved at run time
            // against whatever the data table returns.
            if (string.IsNullOrEmpty(prefUomGroup) || prefUomGroup == "-1")
            {
                uomCode = OrderRecommendationDataTransferer.GetDefaultUnitOfMeasureCode(itemCode, copyAdditionalGroupInfo);
                dataTable.SetValue("1470002016", rowNo, uomCode);
                dataTable.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                double orderedQty = dataTable.GetValue("BaseUomQty", rowNo);
                dataTable.SetValue("5", rowNo, orderedQty);
                dataTable.SetValue("18", rowNo, 1.0);
            }
            else
            {
                uomCode = OrderRecommendationDataTransferer.GetDefaultUnitOfMeasureCode(itemCode, copyAdditionalGroupInfo);
                if (copyAdditionalGroupInfo)
                {
                    var unitOfMeasureGroup = new UnitOfMeasureGroup("", prefUomGroup);
                    unitOfMeasureGroup.Retrieve();
                    // As in the form overload, a unit missing from the group leaves the row's unit
                    // columns untouched.
                    var itemsUomToCopy = unitOfMeasureGroup.UnitOfMeasures.Where((x)=>x.Code==uomCode).FirstOrDefault();
                    if (itemsUomToCopy != null)
                    {
                        dataTable.SetValue("1470002016", rowNo, uomCode);
                        dataTable.SetValue("4", rowNo, itemsUomToCopy.Name);
                        double orderedQty = dataTable.GetValue("BaseUomQty", rowNo);
                        double uomInBase = itemsUomToCopy.BaseQuantity;
                        // Example: 100 base units with a unit of 4 base units gives 25 in "5" and
                        // 4 in "18".
                        dataTable.SetValue("5", rowNo, orderedQty/uomInBase);
                        dataTable.SetValue("18", rowNo, uomInBase);
                    }
                }
                else
                {
                    // This mirrors the no-group path, writing factor 1.0 and the base quantity
                    // unchanged.
                    dataTable.SetValue("1470002016", rowNo, uomCode);
                    dataTable.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                    double orderedQty = dataTable.GetValue("BaseUomQty", rowNo);
                    dataTable.SetValue("5", rowNo, orderedQty);
                    dataTable.SetValue("18", rowNo, 1.0);
                }
            }
        }
    }
}
