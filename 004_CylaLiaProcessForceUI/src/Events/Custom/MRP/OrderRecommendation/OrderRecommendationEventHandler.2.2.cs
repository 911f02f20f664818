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

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent(FORM_TYPE: "DORBEFEN_OrdRec")]
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills the unit code, name, quantity and conversion factor of one row of the "OrdRecDT"
        /// table.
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

                // A missing group or the value "-1" means the item has no unit group, so the unit
                // is taken without conversion.
                if (string.IsNullOrEmpty(defaultUnitGroup) || defaultUnitGroup == "-1")
                {
                    uomCode = OrderRecommendationDataTransferer.GetDefaultUnitOfMeasureCode(itemCode, isPurchasingDocument);
                    dt.SetValue("1470002016", rowNo, uomCode);
                    dt.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                    double UomQty = dt.GetValue("BaseUomQty", rowNo);
                    dt.SetValue("5", rowNo, UomQty);
                    // Without a unit group the quantity stays in base units, so the conversion
                    // factor is always 1.
                    dt.SetValue("18", rowNo, 1.0);
                }
                else
                {
                    uomCode = OrderRecommendationDataTransferer.GetDefaultUnitOfMeasureCode(itemCode, isPurchasingDocument);

                    if (isPurchasingDocument)
                    {
                        // The group is loaded by its code so its units and their base quantities
                        // can be matched against the default unit code.
                        UnitOfMeasureGroup ItemUnitOfMeasureGroup = new UnitOfMeasureGroup("", defaultUnitGroup);

                        ItemUnitOfMeasureGroup.Retrieve();
                        var itemUomListForSelectedGroup = ItemUnitOfMeasureGroup.UnitOfMeasures.Where(x => x.Code == uomCode);
                        var selectedUomForGroup = itemUomListForSelectedGroup.FirstOrDefault();

                        // When the default code is not in the item's unit group, the row is left
                        // unchanged.
                        if (selectedUomForGroup != null)
                        {
                            dt.SetValue("1470002016", rowNo, uomCode);
                            dt.SetValue("4", rowNo, selectedUomForGroup.Name);
                            double UomQty = dt.GetValue("BaseUomQty", rowNo);
                            double baseQty = selectedUomForGroup.BaseQuantity;
                            // Base quantity of the chosen unit converts the base quantity into
                            // that unit, e.g. base 24 with a unit of 12 gives 2; a base quantity
                            // of zero makes this an infinite or NaN value.
                            dt.SetValue("5", rowNo, UomQty / baseQty);
                            dt.SetValue("18", rowNo, baseQty);
                        }
                    }
                    else
                    {
                        dt.SetValue("1470002016", rowNo, uomCode);
                        dt.SetValue("4", rowNo, OrderRecommendationDataTransferer.GetUnitOfMeasureName(uomCode));
                        double UomQty = dt.GetValue("BaseUomQty", rowNo);
                        dt.SetValue("5", rowNo, UomQty);
                        dt.SetValue("18", rowNo, 1.0);
                    }
                }
                // Rows are written to the data table first; the matrix shows them only after this
                // reload.
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Released in reverse order of acquisition, also when a lookup above throws.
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
                string defaultGroupCode = dt.GetValue("DefUnitGrp", rowNo).ToString();
                return defaultGroupCode;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dt);
                Core.DI.Tools.Memory.ReleaseComObject(dts);
                Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }
    }
}
