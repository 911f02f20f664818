/*
 * Fills the costed route form's cost category combo box when the form loads, and selects a default
 * entry in it. InitializeForm first adds one row to the details grid's data table. It then loads
 * the custom cost categories from CostingTools and appends a "000"/"Default" pair. It adds every
 * pair to the combo and selects "000" by value. The nested Controls and DataSources structs hold
 * item and user data source identifiers. Exceptions are not caught here, but the form is still
 * made visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute
{
    [LoadForm(CostedRouteForm.uid, @"UI\Forms\Custom\CostedRoute\CostedRoute.xml", new string[] { "DORBEFEN_CostedRoute" })]
    public class CostedRouteForm : AbstractFormInitializer
    {
        public const string uid = "DORBEFEN_CostedRoute";

        public CostedRouteForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                (form.Items.Item(Controls.DetailsGrid.DetailsGridUid).Specific as Grid).DataTable.Rows.Add(1);
                ComboBox costCategoryComboBox = (form.Items.Item(Controls.CostCategoryComboBox).Specific as ComboBox);
                List<Tuple<string, string>> categories = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
                // "000" is appended after the custom categories, so it is added to the combo last
                // and exists for SelectDefaultCategory to find by value.
                categories.Add(Tuple.Create("000", "Default"));
                foreach (Tuple<string, string> category in categories)
                {
                    costCategoryComboBox.ValidValues.Add(category.Item1, category.Item2);
                }
                SelectDefaultCategory(costCategoryComboBox);
            }
            finally
            {
                // Runs in finally, so the form becomes visible even when filling the combo throws.
                form.Visible = true;
            }
        }

        private void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            // Selects by value rather than by description, so it depends on InitializeForm having
            // already added the "000" entry.
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }

        public struct Controls
        {
            #region Controls

            public static readonly string CostCategoryComboBox = "8";
            public static readonly string OkButton = "23";
            public struct DetailsGrid
            {
                public static readonly string DetailsGridUid = "22";
            }
            #endregion
        }
        public struct DataSources
        {
            public struct UserDataSources
            {
                public static readonly string Routing = "routing";
                public static readonly string RoutingName = "rtgName";
                public static readonly string TotalCost = "totCost";
                public static readonly string CostCategory = "costCat";
            }
        }
    }
}
