using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>The first selected row of the matrix (from 1), or -1 when none is, as the framework's UI tools give it.</summary>
        internal static int GetSelectedRow(Form form, string matrixUid)
        {
            return UITools.GetSelectedRow(form, matrixUid);
        }
    }
}
