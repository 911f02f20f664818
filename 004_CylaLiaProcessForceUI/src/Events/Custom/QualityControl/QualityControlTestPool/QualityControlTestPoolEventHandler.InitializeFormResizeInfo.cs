/*
 * Builds the resize settings for this event handler's form from a layout XML file located under
 * the process's current working directory.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        public void InitializeFormResizeInfo()
        {
            // The path depends on the working directory at call time, not the assembly's location;
            // each call replaces any earlier formresizer value.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityControlTestPool\DORBEFEN_QualityControlTestPoolForm.xml");
        }
    }
}
