/*
 * Fills the dimension list on the distribution rule selection form with each active dimension.
 * InitializeForm walks the dimensions from 1 to DimensionNumber, and for each active one it
 * appends a matrix row and writes the dimension's description and number through two user data
 * sources.
 */
using CylaLia.Core.UI.Forms;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.DistributionRules;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule
{
    [LoadForm("UI/Forms/Custom/SelectDistributionRule/DORBEFEN_SelectDistributionRuleForm.xml", new string[] { "DORBEFEN_SDRF" }
    , Core = RequiredLicenceType.ProcessForce,
    UI = RequiredLicenceType.ProcessForce)]
    partial class SelectDistributionRuleForm : AbstractFormInitializer
    {
        public SelectDistributionRuleForm(Application application) : base(application)
        {

        }
        public override void InitializeForm(Form form)
        {
            //set list of active Dimensions
            listOfDimensions = new List<int>();
            Matrix listDims = form.Items.Item("3").Specific;
            var dataStore = form.DataSources.UserDataSources.Item(DIMENSION_UDS_UID);
            var numberDataStore = form.DataSources.UserDataSources.Item(DIMENSION_NUMBER_UDS_UID);
            IDimensions DimensionsList = new Dimensions(string.Empty);
            // The index is 1-based and includes the end. For example, with DimensionNumber 5 and
            // only 2 and 4 active, two rows are added, holding "2" and "4".
            for (int i = 1; i <= DimensionsList.DimensionNumber; i++)
            {
                if (DimensionsList.DimensionsList[i].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
                {
                    // A row is added after the last one. GetLineData loads it into the user data
                    // sources, the values are set, and SetLineData writes them back. Setting the
                    // values before GetLineData would let it overwrite them.
                    listDims.AddRow(1, listDims.RowCount);
                    listDims.GetLineData(listDims.RowCount);
                    dataStore.ValueEx = DimensionsList.DimensionsList[i].Description;
                    numberDataStore.ValueEx = i.ToString();
                    listDims.SetLineData(listDims.RowCount);
                }
            }
        }
    }
}
