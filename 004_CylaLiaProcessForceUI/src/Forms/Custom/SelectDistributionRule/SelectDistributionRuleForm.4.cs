/*
 * Fills the matrix on a distribution rule selection form with one row for each active dimension.
 * Each row carries the dimension's description and its number through two user data sources.
 */
using System.Collections.Generic;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.DistributionRules;

using RequiredLicenceType = CylaLia.Core.Attributes.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule
{
    [LoadForm("UI/Forms/Custom/SelectDistributionRule/DORBEFEN_SelectDistributionRuleForm.xml", new string[] { "DORBEFEN_SDRF" }, RequiredLicenceType.ProcessForceOnly)]
    partial class SelectDistributionRuleForm : AbstractFormInitializer
    {
        public SelectDistributionRuleForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The list is replaced with a new empty one each time the form is initialized.
            listOfDimensions = new List<int>();
            SAPbouiCOM.Matrix matrix = form.Items.Item("3").Specific;
            SAPbouiCOM.UserDataSource DUDS = form.DataSources.UserDataSources.Item(DIMENSION_UDS_UID);
            SAPbouiCOM.UserDataSource NDSU = form.DataSources.UserDataSources.Item(DIMENSION_NUMBER_UDS_UID);
            IDimensions dimensions = new Dimensions(string.Empty);
            // Dimensions are read from 1 up to DimensionNumber inclusive, and inactive ones are
            // skipped. If dimension 2 is inactive, dimension 3 fills row 2 but keeps the number 3.
            for (int i = 1; i <= dimensions.DimensionNumber; i++)
            {
                if (dimensions.DimensionsList[i].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
                {
                    // Appends an empty row after the last one. GetLineData loads that row into the
                    // bound data sources, which are then overwritten and written back by
                    // SetLineData.
                    matrix.AddRow(1, matrix.RowCount);
                    matrix.GetLineData(matrix.RowCount);

                    DUDS.ValueEx = dimensions.DimensionsList[i].Description;
                    NDSU.ValueEx = i.ToString();

                    matrix.SetLineData(matrix.RowCount);
                }
            }
        }
    }
}
