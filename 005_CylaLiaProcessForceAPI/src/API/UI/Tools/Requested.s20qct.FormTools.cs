using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its caller, the QC test screen's data handler (after a test is loaded).
    public static partial class FormTools
    {
        /// <summary>
        /// Sets the QC test screen's controls by the loaded test, as its item handler does when the
        /// transaction changes: the manufacturing operation box is editable for a manufacturing order (MO).
        /// </summary>
        public static void SetControlsOnQCTestForm(Form form, IQualityControlTest2 test)
        {
            form.Items.Item("MnfOCdTbx").Enabled = test.U_TransType == "MO";
        }
    }
}
