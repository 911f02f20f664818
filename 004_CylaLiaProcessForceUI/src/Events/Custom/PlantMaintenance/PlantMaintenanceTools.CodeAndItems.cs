/*
 * Provides helpers for plant maintenance forms: one moves focus away from a code field and then
 * disables it, and two look up item data through QueryManager. Each COM object taken from the form
 * is released in a finally block, even when the call throws. The lookups take an item code and
 * return either one Code from the item details table or every warehouse code listed for the item
 * in OITW.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        public static void SetCodeControl(Form form, string codeControlId, string nextControlId)
        {
            try
            {
                Items items = form.Items;
                try
                {
                    // The next control is clicked before the code control is disabled, because the
                    // UI API does not let the item that holds focus be disabled.
                    SetFocusOnNextControl(items, nextControlId);
                    DisableCodeControl(items, codeControlId);
                }
                finally
                {
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void DisableCodeControl(Items items, string codeControlId)
        {
            Item item = items.Item(codeControlId);
            try
            {
                item.Enabled = false;
            }
            finally
            {
                Memory.ReleaseComObject(item);
            }
        }

        private static void SetFocusOnNextControl(Items items, string nextControlId)
        {
            Item item = items.Item(nextControlId);
            try
            {
                item.Click(BoCellClickType.ct_Regular);
            }
            finally
            {
                Memory.ReleaseComObject(item);
            }
        }

        public static string GetItemDetailsId(string itemCode)
        {
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OIDT";
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_ItemCode");
                using (CTRecordset recordSet = qm.ExecuteSimpleParameters("", itemCode))
                {
                    // An item code with no matching row gives an empty string rather than null; if
                    // several rows match, only the first row's Code is returned.
                    if (recordSet.RecordCount == 0)
                    {
                        return "";
                    }

                    return (string)recordSet.Fields.Item("Code").Value;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static List<string> GetItemWarehouses(string itemCode)
        {
            try
            {
                List<string> warehouses = new List<string>();

                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OITW";
                qm.SetSimpleResultFields("WhsCode");
                qm.SetSimpleWhereFields("ItemCode");
                using (CTRecordset recordSet = qm.ExecuteSimpleParameters("", itemCode))
                {
                    // The loop is bounded by RecordCount and moves forward with MoveNext, so an
                    // item with no warehouse rows gives an empty list.
                    for (int i = 0; i < recordSet.RecordCount; i++)
                    {
                        warehouses.Add(recordSet.Fields.Item("WhsCode").Value);
                        recordSet.MoveNext();
                    }
                }

                return warehouses;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
