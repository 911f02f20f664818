/*
 * Sets up the costed-route form when it opens. It adds one empty row to the details grid's data
 * table, fills the cost-category combo box with the custom categories from CostingTools plus a
 * "000"/"Default" entry, and preselects "000". The nested Controls and DataSources structs hold
 * the item and user-data-source UIDs, assigned in static constructors, and hide the base class
 * members of the same name.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.CostedRoute;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute
{
    [LoadForm("UI\\Forms\\Custom\\CostedRoute\\CostedRoute.xml", new string[] { "DORBEFEN_CostedRoute" })]
    public class CostedRouteForm : AbstractFormInitializer
    {
        public CostedRouteForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            // There is no catch, so any failure while filling the controls propagates to the
            // caller, but the finally block still shows the form.
            try
            {
                (form.Items.Item(Controls.DetailsGrid.DetailsGridUid).Specific as Grid).DataTable.Rows.Add();
                var costCategoryComboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as ComboBox;
                // The "000"/"Default" pair is appended after the fetched categories, so it appears
                // last in the combo box's valid values.
                var customCostCategories = CostingTools.GetCustomCostCategoriesWithNames();
                customCostCategories.Add(new Tuple<string, string>("000", "Default"));
                foreach (var category in customCostCategories)
                {
                    costCategoryComboBox.ValidValues.Add(category.Item1, category.Item2);
                }
                
                // This must run after the loop, because it selects the "000" value that the loop
                // adds.
                SelectDefaultCategory(costCategoryComboBox);
            }
            finally
            {
                form.Visible = true;
            }
        }
        private void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }
        // The UIDs are set in static constructors rather than as constants, so they are assigned
        // when a member of each struct is first accessed.
        public new struct Controls
        {
            public struct DetailsGrid
            {
                internal static string DetailsGridUid;

                static DetailsGrid()
                {
                    DetailsGridUid = "22";
                }
            }
            internal static string CostCategoryComboBox;
            internal static string OkButton;

            static Controls()
            {
                CostCategoryComboBox = "8";
                OkButton = "23";
            }
        }
        public new struct DataSources
        {
            public struct UserDataSources
            {
                internal static string Routing;
                internal static string RoutingName;
                internal static string TotalCost;
                internal static string CostCategory;

                static UserDataSources()
                {
                    Routing = "routing";
                    RoutingName = "rtgName";
                    TotalCost = "totCost";
                    CostCategory = "costCat";
                }
            }
        }
    }
}
