/*
 * Reads the user's current choices on a costed bill-of-materials form through the SAP Business One
 * UI API: the chosen cost category, the routing code, and a bill-of-materials code resolved by the
 * data manager from the item code and selected revision. Every value is fetched by a fixed item or
 * data source ID, so these IDs must match the form's definition.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

#pragma warning disable 1591

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {
        [Log]
        public string GetSelectedCostCategoryCode()
        {
            var comboBox = this.Form.Items.Item("CostCatCmb").Specific as ComboBox;
            var validValue = comboBox.Selected;

            return validValue.Value;
        }

        private string GetSelectedBillOfMaterialsCode()
        {
            // Each intermediate COM wrapper is kept in its own variable so the finally block can
            // release it.
            var dataSources = this.Form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var uds = userDataSources.Item("ItemCode");
            var items = this.Form.Items;
            var item = items.Item("RevCodeCmb");
            var comboBox = item.Specific as ComboBox;
            var validValue = comboBox.Selected;

            try
            {
                // The item code is read as its string value and paired with the selected revision.
                var bomCode =
                    CostedBillOfMaterialsDataManager.GetSelectedBillOfMaterialsCode(this.Token, uds.ValueEx, validValue.Value);

                return bomCode;
            }
            finally
            {
                // Releases run in reverse order of acquisition and happen even when the lookup
                // throws.
                Memory.ReleaseComObject(validValue);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        [Log]
        public static string GetRoutingCode(Form form)
        {
            return form.DataSources.UserDataSources.Item("RtgCode").ValueEx;
        }
    }
}
