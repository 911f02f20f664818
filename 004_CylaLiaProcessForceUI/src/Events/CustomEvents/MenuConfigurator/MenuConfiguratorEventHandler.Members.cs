using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    partial class MenuConfiguratorEventHandler
    {
        // Resizes the menu rectangle with the form, from the form's default size (read when it loads).
        private RectangleResizer rectangleResizer;
    }
}
