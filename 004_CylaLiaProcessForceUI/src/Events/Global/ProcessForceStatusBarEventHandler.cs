/*
 * Watches status bar messages and can replace one message with another held in
 * StatusBarMessageHolder. Each time a message containing BubbleEventFalseErrorMessage appears, a
 * counter goes up. On the second such message, if a held message exists, it is shown and both the
 * holder and the counter are cleared. A message exactly equal to
 * CloseManufacturingOrderFormSettingsInitalizingErrorMessage is blanked.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Global;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    internal class ProcessForceStatusBarEventHandler : ApplicationStatusBarEvent
    {
        /// <summary>
        /// While empty, Contains matches every status bar text, so every message counts.
        /// </summary>
        public static string BubbleEventFalseErrorMessage = string.Empty;

        public static string DataBaseStructureWasChanged = string.Empty;

        public static string CloseManufacturingOrderFormSettingsInitalizingErrorMessage = string.Empty;

        /// <summary>
        /// The number of matching messages since the last reset.
        /// </summary>
        private int counter;

        public ProcessForceStatusBarEventHandler(Application application)
            : base(application)
        {
        }

        public override void OnStatusBarDisplayed(string text, BoStatusBarMessageType messageType)
        {
            if (text.Contains(BubbleEventFalseErrorMessage))
            {
                counter++;
                // With a held message, the first match only brings counter to 1; the second shows
                // the held message and resets.
                if (!string.IsNullOrEmpty(StatusBarMessageHolder.Instance.MessageText) && counter.Equals(2))
                {
                    application.StatusBar.SetText(StatusBarMessageHolder.Instance.MessageText, StatusBarMessageHolder.Instance.MessageTime, StatusBarMessageHolder.Instance.MessageType);
                    StatusBarMessageHolder.Instance.Clear();
                    counter = 0;
                }
                else if (string.IsNullOrEmpty(StatusBarMessageHolder.Instance.MessageText))
                {
                    // With nothing held, the count restarts, so a later held message again needs
                    // two matches.
                    counter = 0;
                }
            }
            // This check uses an exact Equals, unlike the Contains check above.
            if (text.Equals(CloseManufacturingOrderFormSettingsInitalizingErrorMessage))
            {
                application.StatusBar.SetText(string.Empty, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            }
        }
    }
}
