/*
 * Prepares the costed production process form when it loads. The attribute ties the form to its
 * layout file and to two licence types, and InitializeForm fills the controls before showing the
 * form. The grid gets one empty row. The cost category combo box is filled from the custom
 * categories returned by CostingTools plus a fixed entry with value 000, and that entry is
 * selected. The form is made visible even if any of these steps throws.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedProductionProcess
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.API;
  using CylaLia.ProcessForce.API.Documents.Costing;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;
  using System;
  using System.Collections.Generic;

  /*
   [form unique id]
   DORBEFEN_CostedProductionProcess
  */

  [LoadForm("DORBEFEN_CostedProductionProcess"
   , @"UI\Forms\Custom\CostedProductionProcess\CostedProductionProcess.xml"
    , new string[] { "DORBEFEN_CostedProductionProcess" }
    , RequiredLicenceType.ProductionProcess
    , RequiredLicenceType.CostedBOM
    )]
  [Log]
  public class CostedProductionProcessForm : AbstractFormInitializer
  {
    public CostedProductionProcessForm(Application application) : base(application) { }

    // Item UIDs of controls in the form layout, used as keys for form.Items.
    public struct Controls
    {
      public static string CostCategoryComboBox = "8";
      public static string OkButton = "23";
    }

    public struct DataSources
    {
      public struct UserDataSources
      {
        public static string Routing = "routing";
        public static string RoutingName = "rtgName";
        public static string ItemCode = "itmCode";
        public static string ItemName = "itmName";
        public static string Revsion = "revision";
        public static string TotalCost = "totCost";
        public static string CostCategory = "costCat";
      }
    }

    public override void InitializeForm(Form form)
    {
      try
      {
        var grid = form.Items.Item("22").Specific as Grid;
        grid.DataTable.Rows.Add();
        var costCategoryComboBox = form.Items.Item(CostedProductionProcessForm.Controls.CostCategoryComboBox).Specific as ComboBox;

        List<Tuple<string, string>> categories = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
        // Appended after the custom categories, so the 000 entry is listed last;
        // SelectDefaultCategory needs this value to be present.
        categories.Add(Tuple.Create("000", "Default"));

        foreach (var category in categories)
        {
          costCategoryComboBox.ValidValues.Add(category.Item1, category.Item2);
        }
        SelectDefaultCategory(costCategoryComboBox);

      }
      finally
      {
        form.Visible = true;
      }
    }

    private void SelectDefaultCategory(ComboBox costCategoryComboBox)
    {
      // Selects by value, not by description, so renaming the Default label would not affect it.
      costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
    }
  }
}
