/*
 * Sets up the costed production process form after it loads from its XML. It adds one empty row to
 * the grid at item "22" and fills the cost category combo box with the custom categories plus a
 * "000" Default entry. It then selects that default entry. The form is shown in a finally block,
 * so it appears even when a step throws. The nested structs hold item uids and user data source
 * names as static strings.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedProductionProcess
{
    [LoadForm(uid: "DORBEFEN_CostedProductionProcess", xmlFileName: @"UI\Forms\Custom\CostedProductionProcess\CostedProductionProcess.xml", documentType: "DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessForm : AbstractFormInitializer
    {
        public CostedProductionProcessForm(Application application) : base(application){}

        [Log]
        public override void InitializeForm(Form form)
        {
            try { 
            (form.Items.Item("22").Specific as Grid).DataTable.Rows.Add();
                var costingCategoryComboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as ComboBox;
                var costingCategories = CostingTools.GetCustomCostCategoriesWithNames();
                // "000" is added after the custom categories, so Default is listed last.
                // SelectDefaultCategory needs this value to be among the valid values.
                costingCategories.Add(Tuple.Create("000", "Default"));
                foreach (var cat in costingCategories)
                {
                    costingCategoryComboBox.ValidValues.Add(cat.Item1, cat.Item2);
                }
                SelectDefaultCategory(costingCategoryComboBox);
            }
            finally
            {
                // If a step above throws, the form is still made visible, possibly with an empty
                // combo box or no grid row.
                form.Visible = true;
            }
        }

        private void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            // The match is by value, not description, so it picks the "000" key added in
            // InitializeForm, not the "Default" text.
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }

        public struct Controls
        {
            public static readonly string CostCategoryComboBox = "8";

            public static readonly string OkButton = "23";
        }

        public struct DataSources
        {
            public struct UserDataSources
            {
                public static readonly string Routing = "routing";
                public static readonly string RoutingName = "rtgName";
                public static readonly string ItemCode = "itmCode";
                public static readonly string ItemName = "itmName";
                public static readonly string Revsion = "revision";
                public static readonly string TotalCost = "totCost";
                public static readonly string CostCategory = "costCat";
            }
        }
    }
}
