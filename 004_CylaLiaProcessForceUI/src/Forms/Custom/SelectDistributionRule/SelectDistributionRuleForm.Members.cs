using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule
{
    // Fields the form's initializer uses and no copy of the class declares: the numbers of the
    // dimensions listed, the user data sources of a row's dimension and of its number (DimNoDS, as the
    // screen's handler reads it).
    partial class SelectDistributionRuleForm
    {
        private List<int> listOfDimensions;
        private const string DIMENSION_UDS_UID = "DimDS";
        private const string DIMENSION_NUMBER_UDS_UID = "DimNoDS";
    }
}
