using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {

        /// <summary>
        /// class containing datasource of form
        /// </summary>
        internal partial class DataSources
        {
            #region headerDataSource

            #endregion
        }
    }
}
