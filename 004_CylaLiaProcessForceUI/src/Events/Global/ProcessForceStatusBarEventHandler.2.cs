/*
 * Watches the texts shown in the status bar. When the BubbleEventFalse message is shown for the
 * second time while StatusBarMessageHolder holds a message, it displays the held message and
 * clears the holder. It blanks the bar when the manufacturing-order settings message appears.
 * ProcessForceEventHandler fills the match strings on language change.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    internal class ProcessForceStatusBarEventHandler : ApplicationStatusBarEvent
    {
        internal static string BubbleEventFalseErrorMessage = string.Empty;
        internal static string DataBaseStructureWasChanged = string.Empty;
        internal static string CloseManufacturingOrderFormSettingsInitalizingErrorMessage = string.Empty;

        /// <summary>
        /// Counts matching displays. It is reset to 0 after the held message is shown, or whenever
        /// the holder is empty.
        /// </summary>
        private int counter;

        public ProcessForceStatusBarEventHandler(Application application) : base(application) { }

        public override void OnStatusBarDisplayed(string text, BoStatusBarMessageType messageType)
        {
            // Contains only needs the text to include the message, so while the string is still
            // empty, every text matches.
            if (text.Contains(BubbleEventFalseErrorMessage))
            {
                // Trace with a held message: the first match gives 1 and nothing happens, and the
                // second gives 2, shows the held message and resets the counter.
                counter++;
                if (!String.IsNullOrEmpty(StatusBarMessageHolder.Instance.MessageText) & counter.Equals(2))
                {//second time if it contain specific text this value is set
                    base.application.StatusBar.SetText(StatusBarMessageHolder.Instance.MessageText, StatusBarMessageHolder.Instance.MessageTime, StatusBarMessageHolder.Instance.MessageType);
                    StatusBarMessageHolder.Instance.Clear();
                    counter = 0;
                }
                else
                {
                    if (String.IsNullOrEmpty(StatusBarMessageHolder.Instance.MessageText))
                    {//counter should be set back to zero if system showes this message from the start
                        counter = 0;
                    }
                }
            }

            if (text.Equals(CloseManufacturingOrderFormSettingsInitalizingErrorMessage))
            {
                // This needs an exact match, and the bar is then overwritten with an empty
                // warning.
                base.application.StatusBar.SetText(string.Empty, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            }
        }
    }
}
