/*
 * Prepares the read-only costed route screen. InitializeForm adds one empty row to the details
 * grid and fills the cost category combo box with custom categories plus a "000" Default entry. It
 * then selects that entry and, through finally, makes the form visible even when a step throws.
 * Nested structs hold the control UIDs and user data source names.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.DbQueries;
using CylaLia.ProcessForce.API.Documents.Costing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute
{
    /// <summary>
    /// Read-only costed route view registered as "DORBEFEN_CostedRoute"; requires the ProcessForceBase
    /// licence.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\CostedRoute\\CostedRoute.xml", new[] {"DORBEFEN_CostedRoute"}, RequiredLicenceType.ProcessForceBase)]
    public class CostedRouteForm : AbstractFormInitializer
    {
        // DetailsGrid and the combo box and button UIDs are fixed in static constructors;
        // InitializeForm does not read OkButton.
        public struct Controls
        {
            public struct DetailsGrid
            {
                static DetailsGrid()
                {
                    DetailsGridUid = "22";
                }

                public static string DetailsGridUid { get; }
            }

            static Controls()
            {
                CostCategoryComboBox = "8";
                OkButton = "23";
            }

            public static string CostCategoryComboBox { get; }
            public static string OkButton { get; }
        }

        public struct DataSources
        {
            /// <summary>
            /// User data source names fixed at first use; InitializeForm reads none of them.
            /// </summary>
            public struct UserDataSources
            {
                static UserDataSources()
                {
                    Routing = "routing";
                    RoutingName = "rtgName";
                    TotalCost = "totCost";
                    CostCategory = "costCat";
                }

                public static string Routing { get; }
                public static string RoutingName { get; }
                public static string TotalCost { get; }
                public static string CostCategory { get; }
            }
        }

        public CostedRouteForm(Application application) : base(application)
        {
        }

        // If a step throws, the exception reaches the caller only after the finally block has set
        // the form visible.
        public override void InitializeForm(Form form)
        {
            try
            {
                (form.Items.Item(Controls.DetailsGrid.DetailsGridUid).Specific as Grid).DataTable.Rows.Add();

                var comboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as ComboBox;

                var categories = CostingTools.GetCustomCostCategoriesWithNames();
                // The "000" entry is added after the custom categories, so it appears last.
                // SelectDefaultCategory needs it in order to pick a value.
                categories.Add(new Tuple<string, string>("000", "Default"));
                foreach (var c in categories)
                    comboBox.ValidValues.Add(c.Item1, c.Item2);
                SelectDefaultCategory(comboBox);
            }
            finally
            {
                form.Visible = true;
            }
        }

        // Matches by the value "000", not by its "Default" description.
        void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }
    }
}
