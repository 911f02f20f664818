/*
 * Fills a selection matrix with one row for each active distribution dimension. For each row it
 * writes the dimension's description and its number into two user data sources. The dimensions
 * come from a Dimensions object. Each row is written by loading the new line into the user data
 * sources, setting them, and writing the line back.
 */
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.DistributionRules;


namespace CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule
{
  [LoadForm("DORBEFEN_DistrRule", "UI/Forms/Custom/SelectDistributionRule/DORBEFEN_SelectDistributionRuleForm.xml", new string[] { "DORBEFEN_SDRF" }, RequiredLicenceType.Inventory, RequiredLicenceType.ProcessForce)]
  internal partial class SelectDistributionRuleForm : AbstractFormInitializer
  {
    public SelectDistributionRuleForm(Application application) : base(application)
    {
    }

    public override void InitializeForm(SAPbouiCOM.Form form)
    {            
        // The dimension list starts empty on each initialization.
        listOfDimensions = new List<int>();
        SAPbouiCOM.Matrix matrix = form.Items.Item("3").Specific;
        SAPbouiCOM.UserDataSource dimensionSelectedUDS = form.DataSources.UserDataSources.Item(DIMENSION_UDS_UID);
        SAPbouiCOM.UserDataSource dimensionSelectedNumberUDS = form.DataSources.UserDataSources.Item(DIMENSION_NUMBER_UDS_UID);
        IDimensions dimensionList = new Dimensions(string.Empty);

        // Dimensions are indexed from 1 to DimensionNumber inclusive; inactive ones are skipped.
        // For example, with dimensions 1 and 3 active, two rows are added, holding "1" and "3".
        for (int c = 1; c <= dimensionList.DimensionNumber; ++c)
        {
          if (dimensionList.DimensionsList[c].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
          {
            // The row is added at the end. Then GetLineData copies that last row into the user
            // data sources, and SetLineData writes the updated values back to the same row.
            matrix.AddRow(1, matrix.RowCount);
            matrix.GetLineData(matrix.RowCount);
            dimensionSelectedUDS.ValueEx = dimensionList.DimensionsList[c].Description;
            dimensionSelectedNumberUDS.ValueEx = c.ToString();
            matrix.SetLineData(matrix.RowCount);
          }
        }
    }
  }
}
