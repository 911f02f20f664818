/*
 * Prepares the read-only costed production process screen. InitializeForm adds one empty row to
 * grid "22" and lists the custom cost categories plus a "000" Default entry in the cost category
 * combo box. It selects that default, and its finally block makes the form visible even if a step
 * throws. Nested structs hold the control UIDs and user data source names.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.DbQueries;
using CylaLia.ProcessForce.API.Documents.Costing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedProductionProcess
{
    /// <summary>
    /// Read-only costed production view registered as "DORBEFEN_CostedProductionProcess"; requires the
    /// ProcessForceBase licence.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\CostedProductionProcess\\CostedProductionProcess.xml", new[] {"DORBEFEN_CostedProductionProcess"}, RequiredLicenceType.ProcessForceBase)]
    public class CostedProductionProcessForm : AbstractFormInitializer
    {
        // UIDs are set once in the static constructor; InitializeForm does not use OkButton.
        public struct Controls
        {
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
            /// Names of the form's user data sources, fixed at first use by the static constructor;
            /// InitializeForm reads none of them.
            /// </summary>
            public struct UserDataSources
            {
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

                public static string Routing { get; }
                public static string RoutingName { get; }
                public static string ItemCode { get; }
                public static string ItemName { get; }
                public static string Revsion { get; }
                public static string TotalCost { get; }
                public static string CostCategory { get; }
            }
        }

        public CostedProductionProcessForm(Application application) : base(application)
        {
        }

        // Any exception still propagates to the caller, but only after the finally block has shown
        // the form.
        public override void InitializeForm(Form form)
        {
            try
            {
                (form.Items.Item("22").Specific as Grid).DataTable.Rows.Add();

                var comboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as ComboBox;

                var categories = CostingTools.GetCustomCostCategoriesWithNames();
                // "000" is appended after the custom categories, so it appears last in the list.
                // SelectDefaultCategory depends on this entry being present.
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

        // Selects by value ("000"), not by the "Default" description.
        void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }
    }
}
