/*
 * Prepares the costed route form after it loads from its XML. It adds an empty row to the details
 * grid, loads the custom cost categories plus a "000" Default entry into the combo box, and
 * selects that default. Making the form visible sits in a finally block, so the form is shown
 * whether or not setup succeeds. Item uids and user data source names are kept as static strings
 * in the nested structs.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute
{
    [LoadForm(uid: "DORBEFEN_CostedRoute", xmlFileName: @"UI\Forms\Custom\CostedRoute\CostedRoute.xml", documentType: "DORBEFEN_CostedRoute")]
    public class CostedRouteForm : AbstractFormInitializer
    {
        public CostedRouteForm(Application application): base(application){}

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                (form.Items.Item(Controls.DetailsGrid.DetailsGridUid).Specific as Grid).DataTable.Rows.Add();
                // The combo box is looked up by the uid "8" from Controls and cast with as, so a
                // different item type there gives null and the loop throws.
                var costingCategoryComboBox = form.Items.Item(Controls.CostCategoryComboBox).Specific as ComboBox;
                var costingCategories = CostingTools.GetCustomCostCategoriesWithNames();
                // Default is appended last. Its "000" key is what SelectDefaultCategory selects.
                costingCategories.Add(Tuple.Create("000", "Default"));
                foreach (var cat in costingCategories)
                {
                    costingCategoryComboBox.ValidValues.Add(cat.Item1, cat.Item2);   
                }
                SelectDefaultCategory(costingCategoryComboBox);
            }
            finally
            {
                // Runs even when setup throws, so a partly filled form can still appear.
                form.Visible =true;
            }
        }

        private void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            // Selecting by value ties this to the "000" key rather than to the "Default" caption.
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }

        public struct Controls
        {
            public struct DetailsGrid
            {
                /// <summary>
                /// This uid is the grid that gets one empty row in InitializeForm. It must match
                /// the item uid in the form XML.
                /// </summary>
                public static readonly string DetailsGridUid = "22";
            }

            public static readonly string CostCategoryComboBox = "8";

            public static readonly string OkButton = "23";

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
