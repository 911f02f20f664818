using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {
        internal partial class ContextMenu
        {
        }
    }
}
