/*
 * Fills the unit-of-measure columns of one order-recommendation row and reads a row's preferred
 * unit group from the form's "OrdRecDT" table. SetUnitOfMeasureData gets the order type, then
 * either writes the item's default unit with a factor of 1 or, when the row names a group, looks
 * that default unit up in the group to take its name and base quantity. Manufacturing orders and
 * inventory transfer requests never use the group lookup.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.Tools.DataTransferers;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.Validators;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        private void SetUnitOfMeasureData(DataTable dataTable, int rowNo)
        {
            var orderType = GetOrderType(dataTable, rowNo);
            // True for every order type except the two listed, so only those two skip the group
            // lookup.
            bool copyAdditionalGroupInfo = !new[]
            {
                OrderType.ManufacturingOrder,
                OrderType.InventoryTransferRequest
            }.Contains(orderType);

            dynamic itemCode = dataTable.GetValue("7", rowNo);
            dynamic prefUomGroup = dataTable.GetValue("DefUnitGrp", rowNo);
            string uomCode = "";
            // An empty group or "-1" means no preferred group, so column "5" just copies the base
            // quantity and column "18" is set to 1.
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
                    // If the default unit code is not in the group, this is null and the row is
                    // left unchanged.
                    var itemsUomToCopy = unitOfMeasureGroup.UnitOfMeasures.Where((x)=>x.Code==uomCode).FirstOrDefault();
                    if (itemsUomToCopy != null)
                    {
                        dataTable.SetValue("1470002016", rowNo, uomCode);
                        dataTable.SetValue("4", rowNo, itemsUomToCopy.Name);
                        double orderedQty = dataTable.GetValue("BaseUomQty", rowNo);
                        double uomInBase = itemsUomToCopy.BaseQuantity;
                        // Example: a base quantity of 24 with a unit worth 12 base units gives 2
                        // in column "5" and 12 in column "18".
                        dataTable.SetValue("5", rowNo, orderedQty/uomInBase);
                        dataTable.SetValue("18", rowNo, uomInBase);
                    }
                }
                else
                {
                    // Same result as the no-group case: default unit, base quantity and factor 1.
                    dataTable.SetValue("1470002016", rowNo, uomCode);
                    dataTable.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                    double orderedQty = dataTable.GetValue("BaseUomQty", rowNo);
                    dataTable.SetValue("5", rowNo, orderedQty);
                    dataTable.SetValue("18", rowNo, 1.0);
                }
            }
        }

        private string GetDefaultGroupCode(Form form, int rowNo)
        {
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("OrdRecDT");

            try
            {
                return dataTable.GetValue("DefUnitGrp", rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
