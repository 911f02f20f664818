/*
 * Joins license plate forms to the application's right-click event pipeline, where the before and
 * after handlers both leave the context menu untouched.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal partial class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Runs once before the type is first used, so the shared form uid starts empty rather than
        /// null.
        /// </summary>
        static LicensePlateConstontextMenuInitializer()
        {
            LicensePlateFormUid = string.Empty;
        }

        public LicensePlateConstontextMenuInitializer()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
