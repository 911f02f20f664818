/*
 * Handles application right-click events with before and after handlers that return without
 * acting, and sets a shared form id once.
 */
using System;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Runs once before the type is first used, so LicensePlateFormUid starts as an empty
        /// string.
        /// </summary>
        static LicensePlateConstontextMenuInitializer()
        {
            LicensePlateFormUid = String.Empty;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            return;
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            return;
        }
    }
}
