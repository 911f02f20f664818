using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers: the QC test pool screen's handlers (after a pool loads, after a test
    // protocol or transaction type is chosen) and the QC test tools that open a new pool.
    public static partial class FormTools
    {
        /// <summary>
        /// Enables the pool screen's transaction document boxes by the pool's transaction type, as the
        /// screen's item handler does when a transaction type is chosen: the document series and number
        /// always, the operation only for a manufacturing order operation ("MO"). The screen's handlers
        /// call it also when the pool's parameters come from its quality plan; which other controls that
        /// changes, no file tells.
        /// </summary>
        public static void SetControlsOnQCTestPoolForm(Form form, IQualityControlTestPool pool)
        {
            form.Items.Item("MnfSerCmb").Enabled = true;
            form.Items.Item("MnfDcNTbx").Enabled = true;
            form.Items.Item("MnfOCdTbx").Enabled = pool.U_TransType == "MO";
        }
    }
}
