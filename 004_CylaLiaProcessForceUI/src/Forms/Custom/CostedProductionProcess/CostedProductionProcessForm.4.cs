/*
 * Prepares the costed production process form. It adds one empty row to the details grid, then
 * fills the cost category combo box with the custom categories and one final "000"/"Default"
 * entry. It selects "000" as the starting value and always makes the form visible, even when setup
 * fails. Nested structs hold the item and user data source IDs, which are set in static
 * constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Documents.Costing;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedProductionProcess
{
    [CylaLia.Core.UI.Attributes.LoadForm(@"UI\Forms\Custom\CostedProductionProcess\CostedProductionProcess.xml",
                          new string[] { "DORBEFEN_CostedProductionProcess" }, RequiredLicenceType.Standard, RequiredLicenceType.Any)]
    public partial class CostedProductionProcessForm : AbstractFormInitializer
    {
        // Passes the application to the base class; no state is kept here.
        public CostedProductionProcessForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var detailsGrid = form.Items.Item("22").Specific as SAPbouiCOM.Grid;
                // Adds one empty row to the details grid's data table, so the grid starts with a
                // row to show.
                detailsGrid.DataTable.Rows.Add(1);
                var costCategoryComboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as SAPbouiCOM.ComboBox;
                var customCategories = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
                // Appended after the custom categories, so "Default" is the last entry in the
                // drop-down list.
                customCategories.Add(new Tuple<string, string>("000", "Default"));

                foreach (var item in customCategories)
                {
                    costCategoryComboBox.ValidValues.Add(item.Item1, item.Item2);
                }
                
                        // Needs the "000" value added above; selection is by value, not by the
                        // "Default" description.
                        this.SelectDefaultCategory(costCategoryComboBox);
            }
            finally
            {
                // The finally shows the form even if filling the combo throws; the exception still
                // propagates after that.
                form.Visible = true;
            }
        }

        // Selects the "000" value that InitializeForm appends after the custom categories.
        private void SelectDefaultCategory(SAPbouiCOM.ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", SAPbouiCOM.BoSearchKey.psk_ByValue);
        }

        // Item IDs are held as static strings, set once in the static constructor.
        public struct Controls
        {
            public static string CostCategoryComboBox;
            public static string OkButton;

            static Controls()
            {
                CostCategoryComboBox = "8";
                OkButton = "23";
            }
        }

        public struct DataSources
        {
            /// <summary>
            /// Names of the user data sources the form's fields bind to, set once when the struct
            /// is first used.
            /// </summary>
            public struct UserDataSources
            {
                public static string Routing;

                public static string RoutingName;

                public static string ItemCode;

                public static string ItemName;

                public static string Revsion;

                public static string TotalCost;

                public static string CostCategory;

                static UserDataSources()
                {
                    Routing = "routing";
                    RoutingName = "rtgName";
                    ItemCode = "itmCode";
                    ItemName = "itmName";
                    Revsion = "revision";
                    TotalCost = "totCost";
                    CostCategory = "costCat";
                }
            }
        }
    }
}
