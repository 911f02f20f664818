using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {
                internal partial class ChooseFromLists
        {
        }
    }
}
