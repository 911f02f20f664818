/*
 * Fills matrix item 3 of the distribution rule selection form with one row for each active
 * dimension. Each row gets the dimension's description and its number.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkRecord;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.Core;
using CylaLia.ProcessForce.ChooseFromLists;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule
{
    [LoadForm("UI/Forms/Custom/SelectDistributionRule/DORBEFEN_SelectDistributionRuleForm.xml", new string[] { "DORBEFEN_SDRF" }, RequiredLicenceType.Platform, RequiredLicenceType.Basic)]
    partial class SelectDistributionRuleForm : AbstractFormInitializer
    {
        #region Constructors

        public SelectDistributionRuleForm(Application application) : base(application)
        { }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
            // Replaced with a new empty list on every initialization, so nothing carries over from
            // an earlier run.
            listOfDimensions = new List<int>();
            Matrix matrix = (Matrix)form.Items.Item("3").Specific;
            UserDataSource userDataSource = form.DataSources.UserDataSources.Item(DIMENSION_UDS_UID);
            UserDataSource userDataSourceNr = form.DataSources.UserDataSources.Item(DIMENSION_NUMBER_UDS_UID);

            IDimensions dimension = new Dimensions(string.Empty);
            // The indices run from 1 to DimensionNumber inclusive. For example, with
            // DimensionNumber 5 and dimensions 2 and 4 inactive, rows are added for 1, 3 and 5.
            for (int i = 1; i <= dimension.DimensionNumber; i++)
            {
                if (dimension.DimensionsList[i].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
                {
                    // Appends a row after the last one. GetLineData loads that row into its bound
                    // user data sources, the two values are set, and SetLineData writes them back
                    // into the row.
                    matrix.AddRow(1, matrix.RowCount);
                    matrix.GetLineData(matrix.RowCount);
                    userDataSource.ValueEx = dimension.DimensionsList[i].Description;
                    // This stores the dimension index, not the row position. Dimension 3 in row 2
                    // stores "3".
                    userDataSourceNr.ValueEx = i.ToString();
                    matrix.SetLineData(matrix.RowCount);
                }
            }
        }
        #endregion
    }
}
