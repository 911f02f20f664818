/*
 * Prepares the costed route form when it opens. It adds one blank row to the details grid, loads
 * the custom cost categories and a trailing "000" Default option into the cost category combo box,
 * selects that option, and makes the form visible. Nested static constructors hold the UIDs of the
 * combo box, the OK button and the details grid, along with the user data source names for
 * routing, total cost and cost category.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.Core.DataBinding;
using System;
using DButils = CylaLia.Core.DI.Database.DatabaseTools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute
{
    [LoadForm("UI\\Forms\\Custom\\CostedRoute\\CostedRoute.xml", new[] { "DORBEFEN_CostedRoute" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public partial class CostedRouteForm : AbstractFormInitializer
    {
        // Registered for "DORBEFEN_CostedRoute" and loaded only when both the Manufacturing and Basic
        // licences are present.
        public CostedRouteForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                var grid = (Grid)form.Items.Item(Controls.DetailsGrid.DetailsGridUid).Specific;
                // The details grid starts with exactly one row in its data table.
                grid.DataTable.Rows.Add(1);
                var costCategoryComboBox = (ComboBox)form.Items.Item(Controls.CostCategoryComboBox).Specific;
                // Returns (code, name) pairs. The code becomes the combo box value and the name
                // becomes its description.
                var costCategories = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
                // The Default option is appended last so that "000" exists for
                // SelectDefaultCategory even when the custom list is empty.
                costCategories.Add(new System.Tuple<string, string>("000", "Default"));
                foreach (var category in costCategories)
                {
                    costCategoryComboBox.ValidValues.Add(category.Item1, category.Item2);
                }
                SelectDefaultCategory(costCategoryComboBox);
            }
            finally
            {
                // Runs whether or not setup threw, so the form is always shown. Any exception is
                // not swallowed here and propagates after the form becomes visible.
                form.Visible = true;
            }
        }

        private void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            // Selects by value, so the match is against the "000" code, not the "Default" text.
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }

        public partial struct Controls
        {
            static Controls()
            {
                // Item UIDs for the cost category combo box and the OK button.
                CostCategoryComboBox = "8";
                OkButton = "23";
            }

            public partial struct DetailsGrid
            {
                static DetailsGrid()
                {
                    // The grid's item UID, which InitializeForm reads through
                    // Controls.DetailsGrid.DetailsGridUid.
                    DetailsGridUid = "22";
                }
            }
        }

        public partial struct DataSources
        {
            public partial struct UserDataSources
            {

                static UserDataSources()
                {
                    // Names of the user data sources holding the routing, routing name, total cost
                    // and cost category values.
                    Routing = "routing";
                    RoutingName = "rtgName";
                    TotalCost = "totCost";
                    CostCategory = "costCat";
                }
            }
        }
    }
}
