/*
 * Subclasses the application right-click event with empty before and after overrides, so it adds
 * no right-click handling of its own.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    class LicensePlateConstontextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        
/// <summary>
/// BubbleEvent is passed by value, so no override could change it for the caller.
/// </summary>
public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
{
}
public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
{
}
        /// <summary>
        /// Static, so shared by every instance.
        /// </summary>
        private static string LicensePlateFormUid = string.Empty;
    }
}
