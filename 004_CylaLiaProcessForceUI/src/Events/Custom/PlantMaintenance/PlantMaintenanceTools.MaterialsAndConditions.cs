/*
 * Supports plant maintenance screens by opening the maintenance orders report for a maintainable
 * item with optional schedule context, reading material lines for a code from the @DORBEFEN_MLT1
 * table, and building SAP Business One choose-from-list conditions. The report receives its inputs
 * through static External* properties on the report form, so they must be set before the form is
 * dispatched and loaded. Warehouse conditions limit a list to the warehouses GetItemWarehouses
 * returns for an item. EM type conditions exclude every type already used by the item's effective
 * meters.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.DI.Database;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
    using CylaLia.ProcessForce.API.Items.Items;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
    internal partial class PlantMaintenanceTools
    {
        /// <summary>
        /// Opens the report form with the given item and schedule values; the schedule arguments
        /// default to empty strings and a zero line id when no schedule context applies.
        /// </summary>
        internal static void MaintenanceOrdersReport(string miCode, string miName, string pmScheduleCode = "", string pmScheduleLineCode = "", int pmScheduleLineId = 0)
        {
            try
            {
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport.MaintenanceOrdersReportForm.ExternalMiCode = miCode;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport.MaintenanceOrdersReportForm.ExternalMiName = miName;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport.MaintenanceOrdersReportForm.ExternalPMScheduleCode = pmScheduleCode;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport.MaintenanceOrdersReportForm.ExternalPMScheduleLineCode = pmScheduleLineCode;
                // The line id is passed on as text, so the default 0 reaches the form as "0", not
                // as an empty string.
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport.MaintenanceOrdersReportForm.ExternalPMScheduleLineId = pmScheduleLineId.ToString();
                // Dispatching comes last because the form reads the static values that were set
                // just above.
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MOReport").LoadForm();
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Returns one MaterialData per record whose Code matches, or an empty list when the code
        /// is null, empty, or has no records.
        /// </summary>
        internal static List<MaterialData> GetMaterialData(string code)
        {
            List<MaterialData> returnValue = new List<MaterialData>(1);
            if (string.IsNullOrEmpty(code))
            {
                return returnValue;
            }
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_MLT1";
            queryManager.SetSimpleResultFields(new string[]
            {
                "U_ItemCode",
                "U_Description",
                "U_RevisionCode",
                "U_Quantity",
                "U_UoM",
                "U_WhsCode",
                "U_IssueType"
            });
            queryManager.SetSimpleWhereFields(new string[]
            {
                "Code"
            });
            // The single parameter value is bound to the Code where-field declared above.
            using (var rs = queryManager.ExecuteSimpleParameters("", new object[]
            {
                code
            }))
            {
                int count = rs.RecordCount;
                if (count == 0)
                {
                    return returnValue;
                }
                // Each pass copies the current record's fields and then advances with MoveNext;
                // without that call every entry would repeat the first record.
                for (int i = 0; i < count; i++)
                {
                    MaterialData data = new MaterialData();
                    data.ItemCode = rs.Fields.Item("U_ItemCode").Value;
                    data.ItemName = rs.Fields.Item("U_Description").Value;
                    data.RevisionCode = rs.Fields.Item("U_RevisionCode").Value;
                    data.Quantity = rs.Fields.Item("U_Quantity").Value;
                    data.UnitOfMeasure = rs.Fields.Item("U_UoM").Value;
                    data.WarehouseCode = rs.Fields.Item("U_WhsCode").Value;
                    data.IssueType = rs.Fields.Item("U_IssueType").Value;
                    returnValue.Add(data);
                    rs.MoveNext();
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Builds OR-joined equality conditions on WhsCode, one for each warehouse returned for the
        /// item.
        /// </summary>
        public static SAPbouiCOM.Conditions GetWarehousesChooseFromListConditions(string itemCode)
        {
            List<string> warehouses = GetItemWarehouses(itemCode);
            int warehousesCount = warehouses.Count;
            var conditions = (SAPbouiCOM.Conditions)new SAPbouiCOM.Conditions();
            if (warehousesCount == 0)
            {
                // With a non-blank item code but no warehouses, one condition requiring Code to
                // equal an empty string is added. With a blank item code, the conditions stay
                // empty and the list is not filtered.
                if (!string.IsNullOrWhiteSpace(itemCode))
                {
                    var condition = conditions.Add();
                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = "";
                }
                return conditions;
            }

            // Brackets wrap every condition and the whole group. For warehouses A and B, the first
            // condition opens two brackets and closes one, and the second opens one and closes
            // two, giving ((WhsCode = A) OR (WhsCode = B)).
            for (int i = 0; i < warehousesCount; i++)
            {
                var condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum++;
                }

                condition.Alias = "WhsCode";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = warehouses[i];
                condition.BracketCloseNum = 1;
                if (i == warehousesCount - 1)
                {
                    condition.BracketCloseNum++;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }

        /// <summary>
        /// Builds AND-joined Code not-equal conditions, one for each non-blank U_EMType on the
        /// item's effective meters. Duplicate types each produce a condition. With no types, the
        /// returned conditions are empty.
        /// </summary>
        public static SAPbouiCOM.Conditions GetEmTypeConditions(IMaintainableItem maintainableItem)
        {
            var usedEmTypes = maintainableItem.EffectiveMeters.Where(x => !string.IsNullOrWhiteSpace(x.U_EMType)).Select(x => x.U_EMType).ToList();
            int warehousesCount = usedEmTypes.Count;
            var conditions = (SAPbouiCOM.Conditions)new SAPbouiCOM.Conditions();
            // The bracketing matches the warehouse method. For types X and Y the result is ((Code
            // <> X) AND (Code <> Y)).
            for (int i = 0; i < warehousesCount; i++)
            {
                var condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum++;
                }

                condition.Alias = "Code";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL;
                condition.CondVal = usedEmTypes[i];
                condition.BracketCloseNum = 1;
                if (i == warehousesCount - 1)
                {
                    condition.BracketCloseNum++;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                }
            }

            return conditions;
        }
    }
}
