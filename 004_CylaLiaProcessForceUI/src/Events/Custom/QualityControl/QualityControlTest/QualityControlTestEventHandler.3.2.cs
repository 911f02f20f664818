using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
    }
}
