using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    internal partial class WorkRegistrationEventHandler
    {
        /// <summary>Resizes the rectangles around the order and employee matrices with the form (built in OnFormLoadAfter).</summary>
        private RectangleResizer rectangleResizer;
    }
}
