/*
 * Prepares the costed route form when it loads. It puts one empty row into the details grid and
 * loads the cost category combo box with the custom categories followed by "000"/"Default". It
 * then selects "000" and makes the form visible in a finally block, so the form shows even if
 * setup throws. Item and user data source IDs live in nested structs and are filled by static
 * constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Documents.Costing;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute
{
    [CylaLia.Core.UI.Attributes.LoadForm(@"UI\Forms\Custom\CostedRoute\CostedRoute.xml",
                      new string[] { "DORBEFEN_CostedRoute" }, RequiredLicenceType.Standard, RequiredLicenceType.Any)]
    public class CostedRouteForm : AbstractFormInitializer
    {
        // The form type its item event handler ([EnableEvent("DORBEFEN_CostedRoute")]) checks for.
        internal const string FormType = "DORBEFEN_CostedRoute";

        // Hands the application to the base class and keeps no state.
        public CostedRouteForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The grid ID comes from the nested DetailsGrid struct, so the grid is looked up
                // by DetailsGridUid.
                var detailsGrid = form.Items.Item(Controls.DetailsGrid.DetailsGridUid).Specific as SAPbouiCOM.Grid;
                // One blank data-table row gives the grid something to display at start.
                detailsGrid.DataTable.Rows.Add(1);
                var costCategoryComboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as SAPbouiCOM.ComboBox;

               var customCategories = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
               // Added last, so "Default" follows all custom categories in the list and always
               // exists for the selection below.
               customCategories.Add(new Tuple<string, string>("000", "Default"));
       
               foreach (var item in customCategories)
               {
                    costCategoryComboBox.ValidValues.Add(item.Item1, item.Item2);
               }
                // Selection works only because "000" was added to the valid values just before.
                this.SelectDefaultCategory(costCategoryComboBox);
            }
            finally
            {
                // Runs whether or not setup succeeded; any exception still goes up to the caller
                // once the form is shown.
                form.Visible = true;
            }
        }

        private void SelectDefaultCategory(SAPbouiCOM.ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", SAPbouiCOM.BoSearchKey.psk_ByValue);
        }
    
        // Static item IDs used by this form, set once by the static constructor.
        public struct Controls
        {
            public static string CostCategoryComboBox;
            public static string OkButton;

            static Controls()
            {
                CostCategoryComboBox = "8";
                OkButton = "23";
            }

            /// <summary>
            /// Holds the grid ID that InitializeForm looks up.
            /// </summary>
            public struct DetailsGrid
            {
                public static string DetailsGridUid;

                static DetailsGrid()
                {
                    DetailsGridUid = "22";
                }
            }
        }

        // Names of the user data sources bound on the form, filled when first used.
        public struct DataSources
        {
            public struct UserDataSources
            {
                public static string Routing;

                public static string RoutingName;

                public static string TotalCost;

                public static string CostCategory;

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
